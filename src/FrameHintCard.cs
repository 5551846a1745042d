/*
 * Makes a highlight frame that covers a vertical column of card sprites and can pulse its alpha.
 * The static factory measures the column from its first and last card and writes the height onto
 * the prefab's component before cloning it. This order matters, because the clone's Awake reads
 * that height to resize its sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrameHintCard : MonoBehaviour {

	public float voffset = 0;
	public float height;

	static public GameObject CreateFrameObject (List<GameObject> cardObjs) {
		GameObject hintPrefab = Resources.Load<GameObject>("Prefabs/Effects/FrameHintCard");
		FrameHintCard script = hintPrefab.GetComponent<FrameHintCard>();

		// The list must not be empty. The first card is taken as the top of the column and the
		// last as the bottom.
		SpriteRenderer spriteFirst = cardObjs[0].GetComponent<SpriteRenderer>();
		SpriteRenderer spriteLast = cardObjs[cardObjs.Count - 1].GetComponent<SpriteRenderer>();

		Vector3 center = spriteFirst.transform.position + new Vector3(0f, spriteFirst.size.y * 0.5f, 0f);

		// The distance between the two cards, plus one card height, plus a margin of 0.4. For
		// example, a first card at y 2, a last card at y -1 and a card height of 1.5 give 4.9.
		script.height = spriteFirst.transform.position.y - spriteLast.transform.position.y + spriteFirst.size.y + 0.4f;

		// The frame is centred halfway down the column, moved by voffset and pushed 0.01 back on
		// z.
		GameObject newObj = Instantiate(hintPrefab,
			center + new Vector3(0f, -script.height * 0.5f - script.voffset, 0.01f),
			new Quaternion());

		return newObj;
	}

	void Awake ()
	{
		SpriteRenderer srender = GetComponent<SpriteRenderer>();
		srender.size = new Vector2(srender.size.x, height);
	}


	/// <summary>
	/// Each round fades the frame from transparent to opaque and back, and takes dt in total.
	/// </summary>
	public ActionRun CreateFadeInOutAction(int rounds, float dt = 0.8f){
		SpriteRendererAlphaAccessor accessor = new SpriteRendererAlphaAccessor(GetComponent<SpriteRenderer>());
		accessor.alpha = 0f;
		ActionRun fadeIn = new ActionRunAlphaChangeTo(this, accessor, 1.0f, dt * 0.5f);
		ActionRun fadeOut = new ActionRunAlphaChangeTo(this, accessor, 0.0f, dt * 0.5f);
		ActionRun fadeInOut = new ActionRunSequence(this, fadeIn, fadeOut);

		return new ActionRunRepeat(this, fadeInOut, rounds);
	}

}

/*
 * Places the deck and its two card bases along X for right- or left-hand play. The hand mode is
 * read from the preference at Awake, and UpdateHandMode can apply it again later. The base
 * renderer shows the recycle or the banned sprite. Each sprite or state setter calls Invalidate.
 * Until a setter runs, the renderer keeps whatever sprite it had.
 */
using UnityEngine;

public class DeckController : MonoBehaviour
{
    
    public enum State
    {
        Recycle,
        Banned
    }

    private Sprite mSpriteRecycle;
    private Sprite mSpriteBanned;
    private State mState;

    public Sprite spriteRecycle
    {
        get
        {
            return mSpriteRecycle;
        }
        set
        {
            mSpriteRecycle = value;
            Invalidate();
        }
    }
    [SerializeField]
    SpriteRenderer rendererDeckBase0;
    public GameObject cardbase0;
    public GameObject cardbase1;
    public Sprite spriteBanned
    {
        get
        {
            return mSpriteBanned;
        }
        set
        {
            mSpriteBanned = value;
            Invalidate();
        }
    }
    public State state
    {
        get
        {
            return mState;
        }
        set
        {
            mState = value;
            Invalidate();
        }
    }

    private const float RIGHT_HAND_X = 5.4f;
    private const float LEFT_HAND_X = -0.95f;
    private const float RIGHT_HAND_CARD_0_X = -0.84f;
    private const float LEFT_HAND_CARD_0_X = -3.6f;
    private const float RIGHT_HAND_CARD_1_X = -3.52f;
    private const float LEFT_HAND_CARD_1_X = -2f;

    /// <summary>
    /// The order is deck X, cardbase0 X, cardbase1 X, matching indices 0–2 in UpdateHandMode.
    /// </summary>
    private float[] RIGHT_HAND_ARRAY = { RIGHT_HAND_X, RIGHT_HAND_CARD_0_X, RIGHT_HAND_CARD_1_X };
    private float[] LEFT_HAND_ARRAY = { LEFT_HAND_X, LEFT_HAND_CARD_0_X, LEFT_HAND_CARD_1_X };

    private void Awake()
    {
        bool isLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        UpdateHandMode(isLeftHand);
    }

    public void UpdateHandMode(bool isLeftHand)
    {
        float[] posXArray = isLeftHand ? LEFT_HAND_ARRAY : RIGHT_HAND_ARRAY;

        // Only X of each local position is replaced, and Y and Z are kept.
        Vector3 position = transform.localPosition;
        position.x = posXArray[0];
        transform.localPosition = position;

        position = cardbase0.transform.localPosition;
        position.x = posXArray[1];
        cardbase0.transform.localPosition = position;

        position = cardbase1.transform.localPosition;
        position.x = posXArray[2];
        cardbase1.transform.localPosition = position;
    }

    void Invalidate()
    {
        // State defaults to Recycle, the enum's zero value, so the first sprite setter shows the
        // recycle sprite.
        switch (state)
        {
            case State.Banned:
                rendererDeckBase0.sprite = spriteBanned;
                break;
            case State.Recycle:
                rendererDeckBase0.sprite = spriteRecycle;
                break;
        }
    }
}

/*
 * Keeps a card's sprite showing its front or back to match which way its "Renderer" child faces
 * the main camera. Setting frontShown turns that child to 0° or 180° about Y. UpdateFace then
 * picks the sprite from the actual facing and writes the result back into the model. Update
 * re-runs UpdateFace only when a sprite was replaced or the child's forward vector changed. The
 * component also tracks the PokerCard-tagged objects it touches, and runs a caller's callback when
 * the shake ends.
 */
using UnityEngine;

public class CardController : MonoBehaviour
{
    public CardModel data;


    private bool mSpriteUpdated = false;
    public System.Collections.Generic.List<GameObject> collidingObjects
    {
        get
        {
            return mCollidingObjects;
        }
    }
    public SpriteRenderer spriteRenderer
    {
        get
        {
            return mSpriteRenderer;
        }
    }
    public Sprite frontSprite
    {
        get
        {
            return mFrontSprite;
        }
        set
        {
            // The flag is OR-ed so a later assignment of the same sprite cannot clear a change
            // that Update has not yet applied.
            mSpriteUpdated = mSpriteUpdated || mFrontSprite != value;
            mFrontSprite = value;
        }
    }
    public Sprite backSprite
    {
        get
        {
            return mBackSprite;
        }
        set
        {
            mSpriteUpdated = mSpriteUpdated || mBackSprite != value;
            mBackSprite = value;
        }
    }
    public static GameObject CreateCardObject(CardModel model)
    {
        // Awake runs inside Instantiate, but Start runs later, so the model assigned here is in
        // place before Start reads data.frontIsShown.
        GameObject gameObject = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/GameCore/PokerCard"));
        gameObject.GetComponent<CardController>().data = model;
        gameObject.name = model.GetName();
        return gameObject;
    }
    private void Awake()
    {
        // The prefab needs a child named "Renderer" with a SpriteRenderer, and an Animator on the
        // root.
        mRenderObject = transform.Find("Renderer").gameObject;
        mSpriteRenderer = mRenderObject.GetComponent<SpriteRenderer>();
        mAnimator = GetComponent<Animator>();
        mCollidingObjects = new System.Collections.Generic.List<GameObject>();
    }

    void Start()
    {
        // The setter rotates the render child, and UpdateFace then decides the face from that
        // rotation and the camera.
        frontShown = data.frontIsShown;
        lastForward = mRenderObject.transform.forward;
        UpdateFace();

    }
    private void Update()
    {
        // The sprite renderer sits on the render child, so this catches any turn of the child,
        // such as one made by an animation.
        if (mSpriteUpdated || lastForward != mSpriteRenderer.transform.forward)
        {
            lastForward = mSpriteRenderer.transform.forward;
            UpdateFace();
            mSpriteUpdated = false;
        }

    }
    public bool frontShown
    {
        get
        {
            return data.frontIsShown;
        }
        set
        {
            // The flag stored here can be overwritten by UpdateFace, which goes by the facing
            // relative to the camera.
            mRenderObject.transform.rotation = Quaternion.Euler(value ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0));
            data.frontIsShown = value;
        }
    }

    public bool isShaking
    {
        get
        {
            // This is true only while layer 0's current state is the Shake state.
            return mAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashShake;
        }
    }
    public void Shake(System.Action onShakeEnd)
    {
        mOnShakeEnd = onShakeEnd;
        // The animation restarts from normalized time 0 on the default layer, and a new callback
        // replaces any earlier one.
        mAnimator.Play("Shake",-1,0);


    }
    public void OnShakeEnd()
    {
        if (mOnShakeEnd != null)
        {
            mOnShakeEnd();
        }
    }


    private void LoadCardSpritesWithCardModel()
    {

        if (data != null)
        {
            char[] suitChar = { 'd', 'c', 'h', 's' };
            // For example, cardNumber 0 with suit value 2 gives "sprites/cards1/card_1h". The suit
            // value must be 0–3 to index suitChar.
            frontSprite = Resources.Load<Sprite>("sprites/cards1/card_" + (data.cardNumber + 1) + suitChar[(int)data.suit]);
            backSprite = Resources.Load<Sprite>("sprites/cards1/card_back");
        }
    }
    void UpdateFace()
    {
        // A negative dot product means the child's forward opposes the camera's. For example, a
        // 180° Y turn under a camera looking along +Z gives -1, so the back is shown. A null
        // sprite leaves the current one in place.
        if (Vector3.Dot(mRenderObject.transform.forward, Camera.main.transform.forward) < 0)
        {
            if (backSprite != null)
                mSpriteRenderer.sprite = backSprite;
            data.frontIsShown = false;
            mSpriteRenderer.flipX = true;
        }
        else
        {
            if (frontSprite != null)
                mSpriteRenderer.sprite = frontSprite;
            data.frontIsShown = true;
            mSpriteRenderer.flipX = false;
        }
    }
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "PokerCard")
        {
            // Entering twice adds duplicates, and Remove drops only the first match.
            mCollidingObjects.Add(coll.gameObject);
        }
    }
    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "PokerCard")
        {
            mCollidingObjects.Remove(coll.gameObject);
        }
    }

    private Sprite mFrontSprite;
    private Sprite mBackSprite;

    private GameObject mRenderObject;
    private SpriteRenderer mSpriteRenderer;
    private Vector3 lastForward;
    private Animator mAnimator;

    private System.Action mOnShakeEnd;
    private readonly int hashShake = Animator.StringToHash("Shake");
    private System.Collections.Generic.List<GameObject> mCollidingObjects;
}

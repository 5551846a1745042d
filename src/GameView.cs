/*
 * Runs a solitaire table in Unity. Card models live in mCards, split into deck, foundation and
 * tableau containers, and each card id maps to one GameObject in mCardObjects. LoadGameData, and
 * optionally LoadGameExtraData, must run before StartGame, which spawns the objects and deals;
 * Clear tears everything down for the next game. Drags and taps arrive through the listener
 * callbacks, are checked by TestMove, and are carried out by Move, Draw and Flip, which change the
 * models at once and then animate with ActionRun objects. For player moves, the completion
 * callback clears mIsRunningAnimate, pushes an Operation for UndoOperation and fires an event to
 * handleEventDelegate. Hints, auto-collect and the magic stick all find moves through
 * TryGenerateConcatOperation and GetValidOprandsFromDeck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DragonBones;
using UnityEngine.EventSystems;

/// <summary>
/// Implements the drag listener callbacks, so every spawned card object and the stock base object
/// report their drags and taps to this component.
/// </summary>
public class GameView : MonoBehaviour, CardDragListenerDelegate {

	/// <summary>
	/// Chooses the formula GetCardTargetWorldPosition uses for the face-up fan; both add
	/// horzPaddingCount * deckHorzPadding to the base x.
	/// </summary>
	public enum DeckExpandType {
		LeftOpen,
		RightOpen
	}
	public DeckExpandType deckExpandType = DeckExpandType.LeftOpen;

	/// <summary>
	/// Passed to handleEventDelegate through FireEvent. A Begin/End pair brackets one animation,
	/// and for player moves the End event fires from the completion callback, after the history
	/// push.
	/// </summary>
	public enum EventType {
		DragCardWillBegin,
		DragCardBegan,
		DragCardEnded,
		ConcatCardBegin,
		ConcatCardEnd,
		ConcatCardAndRevealBegin,
		ConcatCardAndRevealStartReveal,
		ConcatCardAndRevealEnd,
		ConcatCardUsingMagicStickBegin,
		ConcatCardUsingMagicStickEnd,
		DrawCardBegin,
		DrawCardEnd,
		UndoConcatCard,
		UndoDrawCard,
		DealCardBegin,
		DealCardEnd,
		CelebrateBegin,
		CelebrateEnd
	}

	/// <summary>
	/// Result of TestMove. Only OkMove and OkMoveAndReveal let a move go ahead; each error names
	/// the first rule that failed.
	/// </summary>
	public enum MoveResultCode {
		OkMove,
		OkMoveAndReveal,
		ErrorSameColor,
		ErrorValueUnordered,
		ErrorNonKingToFree,
		ErrorNonAceToFoundation,
		ErrorDiffSuitToFoundation,
		ErrorTooManyCardToFoundation,
		ErrorUnorderedToFoundation,
		ErrorCardToDeck
	}

	/// <summary>
	/// Empty until StartGame, DealingCards until every dealt tableau card has landed, then Running.
	/// AutoCollect switches to AutoCollecting. The drag callbacks act only in Running.
	/// </summary>
	public enum State {
		Empty,
		DealingCards,
		Running,
		AutoCollecting
	}

	/// <summary>
	/// LoadGameExtraData copies only the two traverse fields of this struct.
	/// </summary>
	public struct ExtraData {
		public List<Operation> historyOps;
		public List<int> cardConcatTimes;
		public int deckTraverseCount;
		public int deckTraverseLimit;
	}

	/// <summary>
	/// Signature of handleEventDelegate; data is null, a MoveData, a DrawData, an Operation or a
	/// CardPosition, depending on the event.
	/// </summary>
	public delegate void HandleGameViewEvent(EventType eventType, object data);

	// Game Objects
	public DeckController deckController;
	/// <summary>
	/// These controllers receive hand-mode changes in OnHandModeChange; deckController.state is
	/// also set by Draw and by Clear.
	/// </summary>
	public TableauController tableauController;
	public FoundationController foundationController;
	/// <summary>
	/// Exactly one of the two stick objects is active, matching mLeftHand; Awake and
	/// OnHandModeChange keep them in step.
	/// </summary>
	public GameObject magicStickRight;
	public GameObject magicStickLeft;

	// Game COnfigurations
	public float takenUpCardPositionZ;
	/// <summary>
	/// takenUpCardPositionZ is the z given to lifted cards (TakeUpCards, GetHitPoint, ThrowCard).
	/// deckHorzPadding spaces the face-up fan. The two tableau paddings space rows vertically, with
	/// one step for face-up cards above and another for face-down cards above.
	/// </summary>
	public float deckHorzPadding;
	public float tableauVertPaddingFront;
	public float tableauVertPaddingBack;

	/// <summary>
	/// A move's duration is its distance divided by one of these speeds, so a larger value gives a
	/// faster move.
	/// </summary>
	const float kMoveCardsBackSpeed = 30f;
	const float kMoveHintCardsSpeed = 15f;
	const float kMoveMagicStickCardsSpeed = 20f;
	const float kFixColSpeed = 10f;
	const float kDrawCardsSpeed = 15f;
	const float kMoveCardsSpeed = 30f;
	/// <summary>
	/// Number of face-up deck cards that fan out sideways; older face-up cards stack under the
	/// first slot. It also bounds the rows that Draw and Move re-lay with FixCol.
	/// </summary>
	readonly int mFrontFacingCardAtDeckCount = 3;
	/// <summary>
	/// Z step between stacked cards: row r sits at -(r + 1) * mCardThickness from its base, so
	/// higher rows have smaller z. FindNearestCollidingObjBelow relies on this by treating larger z
	/// as lower.
	/// </summary>
	readonly float mCardThickness = 0.02f;
	
	
	// Game Flags
	State mCurrentState = State.Empty;
	
	// 2d arrays represent decks
	
	List<CardModel>[][] mCards;
	/// <summary>
	/// mCards is indexed [container][column], with row 0 at the bottom of a pile and the last entry
	/// on top. mCardObjects holds one GameObject per card, sorted in SpawnCards so that list index
	/// equals card id.
	/// </summary>
	List<GameObject> mCardObjects;
	/// <summary>
	/// For each card id, the net number of forward Moves that started at that card; an undo
	/// subtracts one. GenerateHints skips tableau cards whose count is not zero.
	/// </summary>
	List<int> mCardConcatTimes;
	
	/// <summary>
	/// Cards being dragged or tapped, with the touched card first and any cards resting on it after
	/// it. A non-empty list makes isRunningAnimate report busy.
	/// </summary>
	List<GameObject> mTouchingCards = new List<GameObject>();
	bool mTouchingCardsHaveMoved;
	/// <summary>
	/// Completed operations, pushed only from animation callbacks. UndoOperation pops them one at a
	/// time, and UseMagicStick empties the stack.
	/// </summary>
	Stack<Operation> mHistoryOperations = new Stack<Operation>();

	// Hints and Auto collect.
	int mMaxDrawCount = 0;
	/// <summary>
	/// Number of recycles (draws of zero cards) made so far; a forward recycle adds one and an
	/// undone recycle subtracts one. A negative mDeckTraverseLimit means no limit.
	/// </summary>
	int mDeckTraverseCount = 0;
	int mDeckTraverseLimit = 0;
	/// <summary>
	/// Set true before each game animation and back to false in its completion callback; input and
	/// auto-collect wait on it through isRunningAnimate.
	/// </summary>
	bool mIsRunningAnimate = false;
	/// <summary>
	/// Temporary sprites and frames made for a hint, destroyed when the hint ends or is stopped.
	/// </summary>
	List<GameObject> mHintObjects = new List<GameObject>();
	/// <summary>
	/// mCountDownToAutoHint repeats the ten-second wait and hint; mCountDownToAutoHintVice is the
	/// follow-up second hint. CancelAutoHint stops both.
	/// </summary>
	ActionRun mCountDownToAutoHint;
	ActionRun mCountDownToAutoHintVice;
	GameObject mDeck0Base;
	/// <summary>
	/// Non-null only while a hint animation plays; the animation's last callback sets it back to
	/// null.
	/// </summary>
	ActionRun mRunningHintAnimate = null;

	bool mLeftHand;

	/// <summary>
	/// One repeating glow pulse per foundation base during the celebration. CleanCelebrate stops
	/// them and destroys the glows, and is safe to call when none is running.
	/// </summary>
	ActionRun[] mFadeInAndOut = new ActionRun[4] {null, null, null, null};
	bool mIsCelebrateSkipped = false;
	/// <summary>
	/// Counts cards that finished their throw; reaching 52 fires CelebrateEnd.
	/// </summary>
	int mExplodedCardCount = 0;

	// Interface
	public State currentState {
		get { return mCurrentState; }
	}

	/// <summary>
	/// Receives every FireEvent call; while it is null, events are dropped.
	/// </summary>
	public HandleGameViewEvent handleEventDelegate { get; set; }
	public int maxDrawCount {
	get {
		return mMaxDrawCount;
		}
	}
	/// <summary>
	/// True when every foundation column holds at least 13 cards; it reads mCards, so it needs
	/// LoadGameData first.
	/// </summary>
	public bool isFinished {
	get {
		for (int i = 0; i < mCards[(int)ContainerType.FOUNDATION].Length; i++) {
			if (mCards[(int)ContainerType.FOUNDATION][i].Count < 13) {
				return false;
			}
		}
			return true;
		}
	}
	public bool isAutoCollectable {
		get {
			// With no traverse limit and one card per draw, every deck card can be reached, so
			// only face-down tableau cards block collecting. Otherwise deck column 0 must be empty
			// and deck column 1 may hold at most one card.
			if (mDeckTraverseLimit < 0 && maxDrawCount == 1) {
				return unrevealedCount == 0;
			}
			List<CardModel>[] deck = this[ContainerType.DECK];
			return unrevealedCount == 0 && deck[0].Count == 0 && deck[1].Count <= 1;
		}
	}
	public bool isDeadEnd {
		// GenerateHints is lazy, so only work up to the first hint is done; any hint at all means
		// this is false.
		get { return !GenerateHints().GetEnumerator().MoveNext(); }
	}
	public int unrevealedCount {
		get {
			// Counts face-down cards across all tableau columns; deck and foundation cards are not
			// counted.
			List<CardModel>[] lists = this[ContainerType.TABLEAU];
            int count = 0;
            for (int i = 0; i < lists.Length; i++) {
                for (int j = 0; j < lists[i].Count; j++) {
                    count += lists[i][j].frontIsShown ? 0 : 1;
                }
            }

			return count;
		}
	}
	/// <summary>
	/// These indexers return the live lists, not copies, so a caller that adds or removes through
	/// them changes the game state directly.
	/// </summary>
	public CardModel this[CardPosition position] {
		get { return mCards[(int)position.containerType][position.col][position.row]; }
	}
	public List<CardModel> this[ColumnPosition position] {
		get { return mCards[(int)position.containerType][position.col]; }
	}
	public List<CardModel>[] this[ContainerType containertType] {
		get { return mCards[(int)containertType]; }
	}
	void FireEvent(EventType eventType, object data = null) {
		if (handleEventDelegate != null) {
			handleEventDelegate(eventType, data);
		}
	}
	public bool isRunningAnimate {
		// Also true while a touch is in progress, so a drag blocks new moves and draws.
		get { return mIsRunningAnimate || mTouchingCards.Count > 0; }
	}
	public bool isRunningHintAnimate {
		get { return mRunningHintAnimate != null; }
	}

	/// <summary>
	/// Hooks the stock base up to this component, so a tap on the base reaches OnCardDragEnded,
	/// whose branch for objects without a CardController calls OnDeck0Clicked.
	/// </summary>
	void Awake() {
		mDeck0Base = GameObject.Find("Deck").transform.Find("cardbase0").gameObject;
		mDeck0Base.GetComponent<CardDraggableListener>().listenerDelegate = this;
		mCurrentState = State.Empty;
        // Reads the hand mode once and then listens for changes, which OnHandModeChange applies to
        // controllers, sticks and card positions.
        mLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        magicStickLeft.SetActive(mLeftHand);
        magicStickRight.SetActive(!mLeftHand);
        Prefs.Instance.AddOnValueChangeListener("left_hand_mode", OnHandModeChange);
	}

	/// <summary>
	/// Scans every container, column and row until the id matches, so the cost grows with the
	/// number of cards. If no card has the id, it returns a default-constructed CardPosition.
	/// </summary>
	public CardPosition GetCardPositionById(int cardId) {
		for (int i = 0; i < mCards.Length; i++) {
			List<CardModel>[] containers = mCards[i];
			for (int j = 0; j < containers.Length; j++) {
				List<CardModel> cols = containers[j];
				for (int k = 0; k < cols.Count; k++) {
					if (cardId == cols[k].id) {
						return new CardPosition((ContainerType)i, j, k);
					}
				}
			}
		}
		return new CardPosition();
	}
	/// <summary>
	/// Collects the cards from position.row to the top of its column, at most maxCardCount of them.
	/// The ushort.MaxValue default in effect means the whole run; 1 returns only the card at the
	/// position.
	/// </summary>
	List<CardModel> RetrieveCardList(CardPosition position, int maxCardCount = ushort.MaxValue) {
		List<CardModel> col = this[new ColumnPosition(position)];
		List<CardModel> list = new List<CardModel>();
		for (int i = position.row; i < col.Count && list.Count < maxCardCount; i++) {
			list.Add(this[new CardPosition(position.containerType, position.col, i)]);
		}
		return list;
	}
	/// <summary>
	/// Computes where a card at a given position should rest, from its column base object and the
	/// cards under it in the current model. Callers therefore update mCards before asking for
	/// targets.
	/// </summary>
	Vector3 GetCardTargetWorldPosition(CardPosition position) {
		List<CardModel>[] containers = this[position.containerType];
		switch (position.containerType) {
			case ContainerType.DECK:
				Vector3 deckBasePos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
				// The stock stacks in place and only z changes: row 0 gets -mCardThickness and row
				// 4 gets -5 * mCardThickness.
				if (position.col == (int)Deck.Col.FREE) {
					return new Vector3(deckBasePos.x, deckBasePos.y, -(position.row + 1) * mCardThickness);
				} 
				// horzPaddingCount is the fan slot, 0 to 2, the card takes. With 5 face-up cards,
				// rows 2, 3 and 4 take slots 0, 1 and 2, and rows 0 and 1 sit in slot 0 beneath
				// them. With 3 or fewer cards, right-hand mode uses the row as the slot, while
				// left-hand mode shifts the cards right: 2 cards take slots 1 and 2.
				if (position.col == (int)Deck.Col.FACE_UP) {
					int horzPaddingCount;
					if (this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count <= mFrontFacingCardAtDeckCount) {
						horzPaddingCount = mLeftHand ? mFrontFacingCardAtDeckCount - 1 -
							(this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count - (position.row + 1)) : position.row;
					}
					else {
						if (this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count - (position.row + 1) < mFrontFacingCardAtDeckCount) {
							horzPaddingCount = mFrontFacingCardAtDeckCount - 1 -
								(this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count - (position.row + 1));
						} else {
							horzPaddingCount = 0;
						}
					}
					// RightOpen offsets by slot alone; LeftOpen also subtracts
					// mFrontFacingCardAtDeckCount - 3 slots, which is zero while the count is 3.
					if (deckExpandType == DeckExpandType.RightOpen) {
						return new Vector3(horzPaddingCount * deckHorzPadding, 0, -(position.row + 1) * mCardThickness) + deckBasePos;
					}
					if (deckExpandType == DeckExpandType.LeftOpen) {
						return  new Vector3((horzPaddingCount - (mFrontFacingCardAtDeckCount - 3)) * deckHorzPadding, 0, -(position.row + 1) * mCardThickness) + deckBasePos;
					}
				}
				break;
			case ContainerType.FOUNDATION:
				Vector3 foundationBasePos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
				return foundationBasePos + new Vector3(0, 0, 0 - (position.row + 1) * mCardThickness);
			case ContainerType.TABLEAU:
				Vector3 tableauBasePos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
				List<CardModel> cols = this[new ColumnPosition(position)];
				int paddingBackCount = 0;
				int paddingFrontCount = 0;
				// Each card above in the column moves this one down by the front padding if it is
				// face-up or the back padding if it is face-down. Row 3 under two hidden cards and
				// one shown card lands at base.y - 2 * back - front.
				for (int i = 0; i < position.row; i++) {
					if (cols[i].frontIsShown) { paddingFrontCount++; } else { paddingBackCount++; }
				}
				tableauBasePos.y -= tableauVertPaddingFront * paddingFrontCount + tableauVertPaddingBack * paddingBackCount;
				tableauBasePos.z -= (position.row + 1) * mCardThickness;
				return tableauBasePos;
		}
		// Deck columns other than the stock and face-up ones fall through to here and get the zero
		// vector.
		return new Vector3();
	}

	GameObject GetGameObjectWithCardId(int cardId) {
		return mCardObjects[cardId];
	}

	/// <summary>
	/// Looks the base up by scene name on each call; the name array must follow the ContainerType
	/// order, because it is indexed by the enum value.
	/// </summary>
	GameObject GetGameObjectAtColBase(ColumnPosition colPos) {
		string[] cardContainerNames = {"Deck", "Foundation", "Tableau"};
		return GameObject.Find(cardContainerNames[(int)colPos.containerType]).transform.Find("cardbase" + colPos.col).gameObject;
	}

	/// <summary>
	/// position is a struct copy, so advancing its row here does not affect the caller; the result
	/// runs from that row to the top of the column.
	/// </summary>
	List<GameObject> GetGameObjectListFromPos(CardPosition position) {
		List<GameObject> objs = new List<GameObject>();
		List<CardModel> cols = this[new ColumnPosition(position)];
		while (position.row < cols.Count) {
			objs.Add(GetGameObjectWithCardId(this[position].id));
			position.row++;
		}
		return objs;
	}

	/// <summary>
	/// Inverse of GetGameObjectAtColBase: the parent name gives the container and the last
	/// character of the object name gives the column, so only columns 0 to 9 parse.
	/// </summary>
	ColumnPosition GetCardBaseColPosition(GameObject obj) {
		string[] cardContainerNames = {"Deck", "Foundation", "Tableau"};
		return new ColumnPosition((ContainerType)System.Array.IndexOf(cardContainerNames, obj.transform.parent.name), int.Parse(obj.name.Substring(obj.name.Length - 1, 1)));
 	}

	/// <summary>
	/// Rebuilds mCards with the same container and column shape as data and fills it with Clone()
	/// results rather than the source objects. Moves made here therefore do not touch the lists
	/// inside data.
	/// </summary>
	public void LoadGameData(IBasicGameData data) {
		mMaxDrawCount = data.drawCount;
		mCards = new List<CardModel>[System.Enum.GetValues(typeof(ContainerType)).Length][];
		int containerCount = System.Enum.GetValues(typeof(ContainerType)).Length;
	    for (int i = 0; i < containerCount; i++) {
			List<CardModel>[] arr = data[(ContainerType)i];
			mCards[i] = new List<CardModel>[arr.Length];
			for (int j = 0; j < arr.Length; j++) {
				List<CardModel> lst = arr[j];
				mCards[i][j] = new List<CardModel>();
				for (int k = 0; k < lst.Count; k++) {
					mCards[i][j].Add(lst[k].Clone() as CardModel);
				}
			}
		}
	}

	/// <summary>
	/// Restores recycle progress and its limit; a negative limit disables the limit.
	/// </summary>
	public void LoadGameExtraData(ExtraData extras) {
		mDeckTraverseCount = extras.deckTraverseCount;
		mDeckTraverseLimit = extras. deckTraverseLimit;
	}

	/// <summary>
	/// Creates one object per card model in container order and points each card's drag listener
	/// here.
	/// </summary>
	void SpawnCards() {
		mCardObjects = new List<GameObject>();
		for (int i = 0; i < mCards.Length; i++) {
			foreach (List<CardModel> lst in mCards[i]) {
				for (int j = 0; j < lst.Count; j++) {
					GameObject cardObject = CardController.CreateCardObject(lst[j]);
					cardObject.transform.parent = gameObject.transform;
					cardObject.GetComponent<CardDraggableListener>().listenerDelegate = this;
					mCardObjects.Add(cardObject);
				}
			}
		}
		// Sorting by id lets GetGameObjectWithCardId and mCardConcatTimes index by id directly,
		// which works only while ids run from 0 to the card count minus one.
		mCardObjects.Sort((obj1, obj2) => {
			int id1 = obj1.GetComponent<CardController>().data.id;
			int id2 = obj2.GetComponent<CardController>().data.id;
			if (id1 < id2) {
				return -1;
			} else if (id1 > id2) {
				return 1;
			} else {
				return 0;
			}
		});
		mCardConcatTimes = new List<int>();
		for (int i = 0; i < mCardObjects.Count; i++) {
			mCardConcatTimes.Add(0);
		}
	}

	/// <summary>
	/// Destroys the card objects and drops the models. mCardObjects stays allocated but empty, so
	/// SpawnCards must run before any id lookup.
	/// </summary>
	void ClearCards() {
		mTouchingCards.Clear();
		if (mCardObjects != null) {
			foreach (GameObject obj in mCardObjects) {
				Destroy(obj);
			}
			mCardObjects.Clear();
		}
		mCards = null;
	}

	/// <summary>
	/// Places the stock at its rest positions, piles every tableau card face down on the top stock
	/// card, and then sends each card to its tableau slot on a delay. The last card of each column
	/// flips as it travels.
	/// </summary>
	void DealCardsAnimate() {
		mCurrentState = State.DealingCards;
		FireEvent(EventType.DealCardBegin);
		float time = Time.realtimeSinceStartup;

		List<CardModel>[] upStairs = this[ContainerType.DECK];
		List<CardModel>[] dnStairs = this[ContainerType.TABLEAU];
		for (int i = 0; i < upStairs[(int)Deck.Col.FREE].Count; i++) {
			GetGameObjectWithCardId(upStairs[(int)Deck.Col.FREE][i].id).transform.position =
				GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, (int)Deck.Col.FREE, i));
		}
		// Reads the top stock card, so the stock must hold at least one card when dealing starts.
		Vector3 deckPos = GetGameObjectWithCardId(upStairs[(int)Deck.Col.FREE][upStairs[(int)Deck.Col.FREE].Count - 1].id).transform.position;
		for (int j = 0; j < dnStairs.Length; j++) {
			for (int k = 0; k < dnStairs[j].Count; k++) {
				GameObject obj = GetGameObjectWithCardId(dnStairs[j][k].id);
				obj.GetComponent<CardController>().frontShown = false;
				obj.transform.position = deckPos;
			}
		}
		int doneCount = 0;
		SoundManager.GetInstance().PlayAudio(SoundManager.AUDIO_SOURCE_DEAL_CARDS, "deal_cards", true);
		ActionRunCallFunc.CallFunc doneCallback = () => {
			doneCount++;
			// One callback arrives per tableau card, so play becomes Running only once the 28th
			// card has landed; a deal with a different tableau card count never reaches Running
			// here.
			if (doneCount == 28) {
				SoundManager.GetInstance().StopAudio(SoundManager.AUDIO_SOURCE_DEAL_CARDS);
				mCurrentState = State.Running;
				FireEvent(EventType.DealCardEnd);
				print("deal used time === " + (Time.realtimeSinceStartup - time));
			}
		};
		for (int j = 0; j < dnStairs.Length; j++) {
			for (int k = 0; k < dnStairs[j].Count; k++) {
				CardPosition pos = new CardPosition(ContainerType.TABLEAU, j, k);
				GameObject obj = GetGameObjectWithCardId(dnStairs[j][k].id);
				Vector3 targetPos = GetCardTargetWorldPosition(pos);

				// The distance divided by 20 is used as the travel time, so farther cards take
				// longer.
				float distance = Vector2.Distance(obj.transform.position, targetPos) / 20f;
				
				// Delay for row k, column j is 0.05 * (2L - k - 1) * k / 2 + 0.05 * j, where L is
				// the column count. With L = 7, row 0 starts at 0, 0.05, and so on; row 1 starts
				// at 0.3; row 2 starts at 0.55.
				ActionRun waitRun1 = new ActionRunWait(this, 0.05f * (dnStairs.Length - k - 1 + dnStairs.Length) * k / 2 + 0.05f * j);
				ActionRun translateRunSame = new ActionRunMoveTo(this, obj.transform, targetPos, distance);

				ActionRun doneCallbackRun = new ActionRunCallFunc(this, doneCallback);
				// Cards other than the last in a column only move; the last one also gets an
				// ActionRunFlip of 90 degrees grouped with its move, so the top card of each
				// column ends face-up.
				if (k != dnStairs[j].Count - 1) {
					ActionRun seqAction = new ActionRunSequence(this, new ActionRun[] {
						waitRun1,
						translateRunSame,
						doneCallbackRun
					});
					seqAction.Run();
				} else {
					ActionRun filpRun = new ActionRunFlip(this, obj.GetComponent<CardController>().spriteRenderer.transform, new Vector3(0, 90f, 0), 0.5f);
					ActionRun seqAction = new ActionRunSequence(this, new ActionRun[] {
						waitRun1,
						new ActionRunSpawn(this, new ActionRun[] {
							filpRun,  translateRunSame
						}),
						doneCallbackRun
					});

					seqAction.Run();
				}
			}
		}
	}

	/// <summary>
	/// Stops hints, the auto-hint timer and the celebration before destroying cards, because those
	/// actions still refer to card and base objects. Afterwards the view is Empty with no history.
	/// </summary>
	public void Clear() {
		deckController.state = DeckController.State.Recycle;
		StopHintingAnimate();
		CancelAutoHint();
		CleanCelebrate();
		ClearCards();
		StopAllCoroutines();

		mHistoryOperations.Clear();
		mIsRunningAnimate = false;
		mCurrentState = State.Empty;
	}

	/// <summary>
	/// Needs LoadGameData to have filled mCards; the deal leaves the state in DealingCards until it
	/// finishes.
	/// </summary>
	public void StartGame() {
		SpawnCards();
		DealCardsAnimate();
	}

	/// <summary>
	/// A face-down card never moves, and neither does any stock card. Face-up deck cards and
	/// foundation cards move only from the top. Any face-up tableau card may move, taking the cards
	/// on top of it along.
	/// </summary>
	bool IsCardMovable(int cardId) {
		CardPosition pos = GetCardPositionById(cardId);
		CardModel card = this[pos];

		if (!card.frontIsShown) {
			return false;
		}

		if (pos.containerType == ContainerType.DECK) {
			if (pos.col == (int)Deck.Col.FREE) {
				return false;
			}
			return pos.row + 1 == this[new ColumnPosition(pos.containerType, pos.col)].Count;
		}
		
		if (pos.containerType == ContainerType.FOUNDATION) {
			return this[new ColumnPosition(pos.containerType, pos.col)].Count == pos.row + 1;
		}

		return true;
	}

	public bool OnCardDragWillBegin(GameObject obj, PointerEventData data) {
		StopHintingAnimate();
		print("drag will begin");
		FireEvent(EventType.DragCardWillBegin);
		// The hint is stopped and DragCardWillBegin fires even when the drag is then refused
		// because an animation runs or the game is not Running.
		if (isRunningAnimate || currentState != State.Running) {
			print("return " + isRunningAnimate + "   " + (currentState != State.Running));
			return false;
		}
		if (obj.GetComponent<CardController>() != null) {
			// A card that is still shaking is refused, as is any object without a CardController.
			return !obj.GetComponent<CardController>().isShaking && IsCardMovable(obj.GetComponent<CardController>().data.id);
		}
		return false;
	}

	public void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable) {
		if (isRunningAnimate || currentState != State.Running) {
			return;
		}
		FireEvent(EventType.DragCardBegan);
		CardPosition pos = GetCardPositionById(obj.GetComponent<CardController>().data.id);
		// A deck or foundation drag lifts one card. A tableau drag adds the touched card and every
		// card above it, in row order, so index 0 is the touched card.
		if (pos.containerType == ContainerType.DECK) {
			mTouchingCards.Add(obj);
		} else if (pos.containerType == ContainerType.FOUNDATION) {
				mTouchingCards.Add(obj);
		} else {
				for (int i = pos.row; i < this[new ColumnPosition(pos.containerType, pos.col)].Count; i++) {
					mTouchingCards.Add(GetGameObjectWithCardId(this[new CardPosition(pos.containerType, pos.col, i)].id));
				}
		}
		mTouchingCardsHaveMoved = false;
		print("touchingcards size1 === " + mTouchingCards.Count);
	}

	/// <summary>
	/// On the first movement the touching cards are lifted to the drag z; later calls only shift
	/// them.
	/// </summary>
	public void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset) {
		if (!mTouchingCardsHaveMoved) {
			TakeUpCards(mTouchingCards);
			mTouchingCardsHaveMoved = true;
		}
		// Starts at 1, so the offset moves the cards riding on the touched card, not the touched
		// card itself.
		for (int i = 1; i < mTouchingCards.Count; i++) {
			mTouchingCards[i].transform.position += offset;
		}
	}

	public void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved) {
		print("drag end " + mTouchingCards.Count);
		if (mIsRunningAnimate || currentState != State.Running) {
			return;
		}
		if (mTouchingCards.Count > 0) {
			// Only the end of the drag that began with the first touching card is handled, so an
			// end from another card is ignored.
			if (mTouchingCards[0] != sender) {
				return;
			}
		}
		FireEvent(EventType.DragCardEnded);
		if (hasMoved) {
			// A drop aims one row past the card it landed on, or at row 0 of an empty base.
			// Dropping back onto its own spot, or onto nothing, returns the cards.
			var collidingObj = FindNearestCollidingObjBelow(sender);
			if (collidingObj != null) {
				// check the legal movements
				CardPosition origPos = GetCardPositionById(sender.GetComponent<CardController>().data.id);
				CardPosition targetPos;
				if (collidingObj.GetComponent<CardController>() != null) {
					targetPos = GetCardPositionById(collidingObj.GetComponent<CardController>().data.id);
					targetPos.row++;
				} else {
					ColumnPosition collidingObjColPos = GetCardBaseColPosition(collidingObj);
					targetPos = new CardPosition(collidingObjColPos.containerType, collidingObjColPos.col, 0);
				}
				if (origPos == targetPos) {
					MoveCardsback();
				} else {
					AttemptMove(origPos, targetPos);
				}
			} else {
				// move objs back.
				MoveCardsback();
			}
		} else {
			// A tap without movement on the stock, or on an object without a CardController such
			// as a base, draws. A tap on a movable card tries AutoMoveCard and shakes the cards
			// when no move exists.
			if (sender.GetComponent<CardController>() != null) {
				CardPosition pos = GetCardPositionById(sender.GetComponent<CardController>().data.id);
				if (pos.containerType == ContainerType.DECK && pos.col == (int)Deck.Col.FREE) {
					OnDeck0Clicked();
				} else if (IsCardMovable(sender.GetComponent<CardController>().data.id) && !sender.GetComponent<CardController>().isShaking) {
					if (!AutoMoveCard(this[pos].id)) {
						ShakeCards(mTouchingCards);
					}
				}
			} else {
				OnDeck0Clicked();
			}
		}
		// Runs after every branch; MoveCardsback and ShakeCards have already copied the list, so
		// clearing it here does not cut their animations short.
		mTouchingCards.Clear();
		print("clear touching cards");
	}

	/// <summary>
	/// True when the next recycle would reach the limit: with a limit of 3, it turns true once
	/// mDeckTraverseCount is 2. A negative limit never triggers.
	/// </summary>
	bool HasReachedDeckTraverseLimit() {
		return mDeckTraverseLimit >= 0 && mDeckTraverseCount + 1 == mDeckTraverseLimit;
	}

	void OnDeck0Clicked() {
		print("click deck");
		List<CardModel>[] deck = this[ContainerType.DECK];
		if (deck[0].Count + deck[1].Count == 0) {
			print("no cards at deck");
			return;
		}
		// A face-up top card left shaking is reset to Idle and put back in place before the draw
		// moves the pile around.
		if (deck[1].Count > 0) {
			CardController cardController = GetGameObjectWithCardId(deck[1][deck[1].Count - 1].id).GetComponent<CardController>();
			if (cardController.isShaking) {
				cardController.GetComponent<Animator>().Play("Idle");
				PutDownCards(new List<GameObject>{cardController.gameObject});
			}
		}
		int drawCount;
		ColumnPosition free = new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FREE);
		// An empty stock gives a draw count of 0, which Draw treats as a recycle of the face-up
		// pile; otherwise up to mMaxDrawCount cards are drawn.
		if (this[free].Count == 0) {
			drawCount = 0;
		} else {
			drawCount = Mathf.Min(this[free].Count, mMaxDrawCount);
		}
		// With the stock empty and the traverse limit reached, the click does nothing and no event
		// fires.
		if (drawCount == 0 && HasReachedDeckTraverseLimit()) {
			print("deck traverse limited");
		} else {
			print("draw cards count == " + drawCount);
			mIsRunningAnimate = true;
			FireEvent(EventType.DrawCardBegin, new DrawData(drawCount));
			// The DRAW history entry stores the count actually used, so the undo of a recycle
			// knows it was a recycle.
			Draw(drawCount, false,  () => {
				mIsRunningAnimate = false;
				mHistoryOperations.Push(new Operation(Operation.Type.DRAW, new DrawData(drawCount)));

				FireEvent(EventType.DrawCardEnd, new DrawData(drawCount));
			});
		}
	}

	public int GetConcatCount(int cardId) {
		return mCardConcatTimes[cardId];
	}

	/// <summary>
	/// Takes the newest operation and plays it backwards; on an empty history nothing happens. Undo
	/// entries are not pushed again, so each operation can be undone only once.
	/// </summary>
	public void UndoOperation() {
		StopHintingAnimate();
		if (mHistoryOperations.Count > 0) {
			Operation op = mHistoryOperations.Peek();
			mHistoryOperations.Pop();
			print("undo operation == " + op);
			if (op.type == Operation.Type.CONCAT) {
				MoveData moveData = (MoveData)op.data;
				mIsRunningAnimate = true;
				// Move with isReversed swaps the roles of the stored positions, taking the moved
				// cards from toPosition back onto the end of fromPosition's column.
				Move(moveData.fromPosition, moveData.toPosition, true,  () => {
					mIsRunningAnimate = false;

					FireEvent(EventType.UndoConcatCard, moveData);
				});
			}
			else if (op.type == Operation.Type.CONCAT_REVEAL) {
				MoveData moveData = (MoveData)op.data;
				// A reveal move first turns the card under the moved run face down again with a
				// reverse flip, and only then moves the run back on top of it.
				CardPosition target = new CardPosition(moveData.fromPosition.containerType, moveData.fromPosition.col, moveData.fromPosition.row - 1);
				mIsRunningAnimate = true;
				Flip(target, true,  () => {
					Move(moveData.fromPosition, moveData.toPosition, true, () => {
						mIsRunningAnimate = false;

						FireEvent(EventType.UndoConcatCard, moveData);
					});
				});
			}
			else if (op.type == Operation.Type.DRAW) {
				DrawData drawData = (DrawData)op.data;
				mIsRunningAnimate = true;
				// Reverses a draw, or with a count of 0 reverses a recycle, and lowers
				// mDeckTraverseCount in the latter case.
				Draw(drawData.drawCount, true, () => {
					mIsRunningAnimate = false;
					
					FireEvent(EventType.UndoDrawCard, drawData);
				});
			}
		}
	}

	/// <summary>
	/// Shows a hint by sliding sprite copies of the moving cards toward the target. The model is
	/// changed only for as long as it takes to compute the targets and is restored before
	/// returning, so the real cards and columns are left as they were.
	/// </summary>
	void AnimateHintMove(MoveData moveData, System.Action doneCallback = null) {
		List<CardModel> movingCards = RetrieveCardList(moveData.fromPosition);
		mHintObjects = new List<GameObject>();
		for (int i = 0; i < movingCards.Count; i++) {
			// Copies carry only the sprite and the PokerCards sorting layer, so they can be
			// destroyed without touching the real card objects.
			GameObject gameObject = new GameObject();
			gameObject.transform.parent = transform;
			GameObject cardObject = GetGameObjectWithCardId(movingCards[i].id);
			gameObject.AddComponent<SpriteRenderer>();
			gameObject.GetComponent<SpriteRenderer>().sprite = cardObject.GetComponent<CardController>().spriteRenderer.sprite;
			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";
			gameObject.transform.position = cardObject.transform.position;
			mHintObjects.Add(gameObject);
		}
		TakeUpCards(mHintObjects);
		var hintCard = FrameHintCard.CreateFrameObject(mHintObjects);
		hintCard.transform.parent = mHintObjects[0].transform;

		// The moving run is appended to the destination and cut from the end of the source, which
		// matches RetrieveCardList's run from row to top, so GetCardTargetWorldPosition sees the
		// post-move layout.
		List<CardModel> lastCol = this[new ColumnPosition(moveData.fromPosition)];
		List<CardModel> moveToCol = this[new ColumnPosition(moveData.toPosition)];
		moveToCol.AddRange(movingCards);
		lastCol.RemoveRange(lastCol.Count - movingCards.Count, movingCards.Count);
		TakeUpCards(mHintObjects);
		CardPosition pos;
		Vector3 targetPos;
		List<ActionRun> tranlateActions = new List<ActionRun>();
		for (int i = 0; i < movingCards.Count; i++) {
			pos = GetCardPositionById(movingCards[i].id);
			targetPos = GetCardTargetWorldPosition(pos);
			// Keeps each copy's lifted z, so the copies stay above the table while they slide.
			targetPos = new Vector3(targetPos.x, targetPos.y, mHintObjects[i].transform.position.z);
			float distance = Vector3.Distance(mHintObjects[i].transform.position, targetPos) / kMoveHintCardsSpeed;
			tranlateActions.Add(new ActionRunMoveTo(this, mHintObjects[i].transform, targetPos, distance));
		}
		
		ActionRun doneCallbackRun = new ActionRunCallFunc(this, () => {
			DestroyObjectsAndClear(mHintObjects);
			mRunningHintAnimate = null;
			if (doneCallback != null) {
				doneCallback();
			}
		});

		mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] {
			new ActionRunSpawn(this, tranlateActions),
			new ActionRunWait(this, 0.5f),
			doneCallbackRun
		});
		mRunningHintAnimate.Run();
		// Undoes the temporary model change straight after the animation starts; the targets were
		// already fixed when the actions were built.
		lastCol.AddRange(movingCards);
		moveToCol.RemoveRange(moveToCol.Count - movingCards.Count, movingCards.Count);
	}

	/// <summary>
	/// A draw count of 0 means the hint is a recycle, shown as a fading frame on the stock base.
	/// Otherwise a copy of the top stock card slides to the face-up base.
	/// </summary>
	void AnimateHintDraw(DrawData drawData, System.Action doneCallback = null) {
		
		if (drawData.drawCount == 0) {
			List<GameObject> cards = new List<GameObject>();
			cards.Add(GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FREE)));
			var hintCard = FrameHintCard.CreateFrameObject(cards);
			mHintObjects.Add(hintCard);
			mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] {
				hintCard.GetComponent<FrameHintCard>().CreateFadeInOutAction(2, 0.8f),
				new ActionRunCallFunc(this, () => {
					mRunningHintAnimate = null;
					DestroyObjectsAndClear(mHintObjects);
					if (doneCallback != null) {
						doneCallback();
					}
				})
			});
			mRunningHintAnimate.Run();
		} else {
			// Lists the stock from row 0 up; its last element is the top stock card, whose sprite
			// the copy borrows.
			List<GameObject> drawCards = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, (int)Deck.Col.FREE, 0));
			GameObject gameObject = new GameObject();
			gameObject.transform.parent = transform;
			gameObject.AddComponent<SpriteRenderer>();
			gameObject.GetComponent<SpriteRenderer>().sprite = drawCards[drawCards.Count - 1].GetComponent<CardController>().spriteRenderer.sprite;
			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "PokerCards";
			gameObject.transform.position = drawCards[drawCards.Count - 1].transform.position;
			List<GameObject> drawCardObjects = new List<GameObject>();
			drawCardObjects.Add(gameObject);
			TakeUpCards(drawCardObjects);
			var hintCard = FrameHintCard.CreateFrameObject(drawCardObjects);
			hintCard.transform.parent = drawCardObjects[0].transform;
			mHintObjects.Add(drawCardObjects[0]);
			GameObject faceUpStair = GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP));
			ActionRun translateRun = new ActionRunMoveTo(this, drawCardObjects[0].transform,
				new Vector3(faceUpStair.transform.position.x, faceUpStair.transform.position.y, drawCardObjects[0].transform.position.z), 0.3f);
			
			mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] {
				translateRun,
				new ActionRunWait(this, 0.5f),
				new ActionRunCallFunc(this, () => {
					mRunningHintAnimate = null;
					DestroyObjectsAndClear(mHintObjects);
					if (doneCallback != null) {
						doneCallback();
					}
				})
			});
			mRunningHintAnimate.Run();
		}
	}

	void DestroyObjectsAndClear(List<GameObject> objList) {
		foreach (GameObject obj in objList) {
			Destroy(obj);
		}
		objList.Clear();
	}

	/// <summary>
	/// Lifts the cards, starts a shake on each touching card, and puts the copied list back down
	/// once the shake callbacks reach its count. The copy survives the clearing of mTouchingCards
	/// that follows in OnCardDragEnded.
	/// </summary>
	void ShakeCards(List<GameObject> cards) {
		List<GameObject> cardsToShake = new List<GameObject>(cards);
		TakeUpCards(cardsToShake);
		int counter = 0;
		foreach (GameObject obj in mTouchingCards) {
			obj.GetComponent<CardController>().Shake(() => {
				counter++;
				if (counter == cardsToShake.Count) {
					PutDownCards(cardsToShake);
				}
			});			
		}
		SoundManager.GetInstance().PlayAudio(SoundManager.AUDIO_SOURCE_AUTO_MOVE_FAIL, "auto_move_fail");
	}

	/// <summary>
	/// Only when the auto_hint preference is on: cancels any running countdown, then repeats
	/// forever a ten-second wait followed by a hint. After that hint finishes, a second hint
	/// follows 0.5 seconds later.
	/// </summary>
	public void CountDownAutoHint() {
		if (Prefs.Instance.GetBool("auto_hint")) {
			CancelAutoHint();
			ActionRun waitAction = new ActionRunWait(this, 10);
			ActionRun callAction = new ActionRunCallFunc(this, () => {GiveHint(() => {
				ActionRun waitAction2 = new ActionRunWait(this, 0.5f);
				ActionRun callAction2 = new ActionRunCallFunc(this, () => GiveHint(null));
				mCountDownToAutoHintVice = new ActionRunSequence(this, new ActionRun[] {
					waitAction2, callAction2
				});
				mCountDownToAutoHintVice.Run();
			});});
			mCountDownToAutoHint = new ActionRunRepeat(this, new ActionRunSequence(this, new ActionRun[] {
				waitAction,
				callAction
			}), -1);
			mCountDownToAutoHint.Run();
		}
	}

	/// <summary>
	/// Stopping a hint mid-way also destroys its sprite copies; the model needs no repair, because
	/// AnimateHintMove restored it right away.
	/// </summary>
	void StopHintingAnimate() {
		if (mRunningHintAnimate != null) {
			mRunningHintAnimate.Stop();
			mRunningHintAnimate = null;
			DestroyObjectsAndClear(mHintObjects);
		}
	}

	public void CancelAutoHint() {
		if (mCountDownToAutoHint != null) {
			mCountDownToAutoHint.Stop();
			mCountDownToAutoHint = null;
		}
		if (mCountDownToAutoHintVice != null) {
			mCountDownToAutoHintVice.Stop();
			mCountDownToAutoHintVice = null;
		}
	}

	/// <summary>
	/// Animates only the first operation GenerateHints yields and returns true. With none, it shows
	/// a dead-end message for 5 seconds and returns false, and doneCallback is not called.
	/// </summary>
	public bool GiveHint(System.Action doneCallback = null) {
		IEnumerator<Operation> generator = GenerateHints().GetEnumerator();
		if (generator.MoveNext()) {
			switch (generator.Current.type) {
				case Operation.Type.CONCAT:
				case Operation.Type.CONCAT_REVEAL:
					AnimateHintMove((MoveData)generator.Current.data, doneCallback);
					break;
				case Operation.Type.DRAW:
					AnimateHintDraw((DrawData)generator.Current.data, doneCallback);
					break;
			}
			return true;
		}
		string msg = "It's a dead end. Use magic stick instead.";
		print(msg);
		DebugUtils.ShowMsgForAWhile(msg, 5);
		return false;
	}

	/// <summary>
	/// Runs a player drop: a legal move animates and is recorded, and an illegal one sends the
	/// dragged cards back.
	/// </summary>
	void AttemptMove(CardPosition fromPosition, CardPosition toPosition) {
		MoveResultCode resCode = TestMove(fromPosition, toPosition);
		print("move rescode = " + resCode);
		if (resCode == MoveResultCode.OkMove) {
			mIsRunningAnimate = true;
			FireEvent(EventType.ConcatCardBegin, new MoveData(fromPosition, toPosition));
			Move(fromPosition, toPosition, false, () => {
				mIsRunningAnimate = false;
				mHistoryOperations.Push(new Operation(Operation.Type.CONCAT, new MoveData(fromPosition, toPosition)));
				FireEvent(EventType.ConcatCardEnd, new MoveData(fromPosition, toPosition));
			});
		} else if (resCode == MoveResultCode.OkMoveAndReveal) {
			mIsRunningAnimate = true;
			FireEvent(EventType.ConcatCardAndRevealBegin, new MoveData(fromPosition, toPosition));
			Move(fromPosition, toPosition, false, () => {
				// After a reveal move the card at fromPosition.row - 1 is the newly exposed one;
				// its flip runs before the history push, so undo sees CONCAT_REVEAL only after the
				// reveal is complete.
				CardPosition targetPos = new CardPosition(
					fromPosition.containerType, 
					fromPosition.col, fromPosition.row - 1
				);
				FireEvent(EventType.ConcatCardAndRevealStartReveal, new MoveData(fromPosition, toPosition));
				Flip(targetPos, false, () => {
					mIsRunningAnimate = false;
					mHistoryOperations.Push(new Operation(Operation.Type.CONCAT_REVEAL, new MoveData(fromPosition, toPosition)));
					FireEvent(EventType.ConcatCardAndRevealEnd, new MoveData(fromPosition, toPosition));
				});
			});
		} else {
			MoveCardsback();
		}
	}

	/// <summary>
	/// Checks only the first card of the moving run against the top of the destination column, and
	/// needs fromPosition to address an existing card.
	/// </summary>
	MoveResultCode TestMove(CardPosition fromPosition, CardPosition toPosition, int maxCardCount = ushort.MaxValue) {
		List<CardModel> fromStairs = RetrieveCardList(fromPosition, maxCardCount);
		List<CardModel> destStairs = this[new ColumnPosition(toPosition)];
		switch (toPosition.containerType) {
			case ContainerType.TABLEAU:
				if (destStairs.Count == 0) {
					// An empty tableau column accepts only cardNumber 12. Otherwise colours must
					// differ and the value must be one lower: cardNumber 5 goes onto a 6 of the
					// other colour.
					if (fromStairs[0].cardNumber != 12) {
						return MoveResultCode.ErrorNonKingToFree;
					}
				} else {
					if (fromStairs[0].suitColor == destStairs[destStairs.Count - 1].suitColor) {
						return MoveResultCode.ErrorSameColor;
					}
					if (fromStairs[0].cardNumber + 1 != destStairs[destStairs.Count - 1].cardNumber) {
						return MoveResultCode.ErrorValueUnordered;
					}
				}
			break;
			// Nothing can be moved into the deck.
			case ContainerType.DECK:
				return MoveResultCode.ErrorCardToDeck;
			default:
				// Move to foundation;
				if (fromStairs.Count > 1) {
					return MoveResultCode.ErrorTooManyCardToFoundation;
				}
				if (destStairs.Count == 0) {
					if (fromStairs[0].cardNumber != 0) {
						return MoveResultCode.ErrorNonAceToFoundation;
					}
				} else {
					if (destStairs[destStairs.Count - 1].suit != fromStairs[0].suit) {
						return MoveResultCode.ErrorDiffSuitToFoundation;
					}
					if (destStairs[destStairs.Count - 1].cardNumber + 1 != fromStairs[0].cardNumber) {
						return MoveResultCode.ErrorUnorderedToFoundation;
					}
				}
			break;
		}
		// A legal move out of the tableau that leaves a face-down card on top is reported as
		// OkMoveAndReveal, so the caller knows to flip that card.
		bool fromStairsHasNext = fromPosition.row > 0;
		CardPosition fromStairsNextPosition = 
			new CardPosition(fromPosition.containerType, fromPosition.col, fromPosition.row - 1);
		if (fromPosition.containerType == ContainerType.TABLEAU && fromStairsHasNext && !this[fromStairsNextPosition].frontIsShown) {
			return MoveResultCode.OkMoveAndReveal;
		}
		return MoveResultCode.OkMove;
	}

	/// <summary>
	/// Picks the drop target among the objects the dragged card touches: only empty bases and top
	/// cards of their columns qualify.
	/// </summary>
	GameObject FindNearestCollidingObjBelow(GameObject card) {
		List<GameObject> collidingObjs = new List<GameObject>(card.GetComponent<CardController>().collidingObjects);
		collidingObjs.RemoveAll(obj => {
			if (obj.GetComponent<CardController>() == null) {
				return this[GetCardBaseColPosition(obj)].Count > 0;
			} else {
				CardPosition pos = GetCardPositionById(obj.GetComponent<CardController>().data.id);
				ColumnPosition objColPos = new ColumnPosition(pos.containerType, pos.col);
				return pos.row < this[objColPos].Count - 1;
			}
		});
		GameObject target = null;
		for (int i = 0; i < collidingObjs.Count; i++) {
			// Only objects with larger z, lower in the stack than the lifted card, count. The
			// nearest in x and y wins, and on a tie the one with larger z wins.
			if (collidingObjs[i].transform.position.z > card.transform.position.z) {
				if (target == null) {
					target = collidingObjs[i];
				} else {
					float distTarget = Vector2.Distance(new Vector2(target.transform.position.x, target.transform.position.y),
						new Vector2(card.transform.position.x, card.transform.position.y));
					float distOther = Vector2.Distance(new Vector2(collidingObjs[i].transform.position.x, collidingObjs[i].transform.position.y),
						new Vector2(card.transform.position.x, card.transform.position.y));
					if (distTarget > distOther) {
						target = collidingObjs[i];
					} else if (distTarget == distOther) {
						if (target.transform.position.z < collidingObjs[i].transform.position.z) {
							target = collidingObjs[i];
						}
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Next automatic step, in priority order: a tableau top card to a foundation, then a deck card
	/// to a foundation, then a deck card to the tableau. A deck card that is not the face-up top
	/// yields a DRAW instead, with a count of 0 meaning recycle.
	/// </summary>
	Operation GenerateCollectOp() {
		List<CardModel>[] tableau = this[ContainerType.TABLEAU];
		List<CardModel>[] deck = this[ContainerType.DECK];
		for (int i = 0; i < tableau.Length; i++) {
			if (tableau[i].Count > 0) {
				CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, tableau[i].Count - 1);
				Operation op = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION);
				if (op != null) {
					return op;
				}
			}
		}
		foreach (int oprand in GetValidOprandsFromDeck()) {
			CardPosition pos = GetCardPositionById(oprand);
			Operation op = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION, 1);
			if (op != null) {
				// The move can be made directly only when the card is the top face-up card.
				if (pos.col == (int)Deck.Col.FACE_UP && pos.row == deck[pos.col].Count - 1) {
					return op;
				}
				return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : System.Math.Min(maxDrawCount, deck[0].Count)));
			}
		}
		foreach (int oprand in GetValidOprandsFromDeck()) {
			CardPosition pos = GetCardPositionById(oprand);
			Operation op = TryGenerateConcatOperation(pos, ContainerType.TABLEAU, 1);
			if (op != null) {
				if (pos.col == (int)Deck.Col.FACE_UP && pos.row == deck[pos.col].Count - 1) {
					return op;
				}
				return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : System.Math.Min(maxDrawCount, deck[0].Count)));
			}
		}
		return null;
	}

	/// <summary>
	/// Runs one step, and the step's completion callback calls this again, so steps never overlap.
	/// It stops once every foundation is full or no step is found. The state stays AutoCollecting
	/// afterwards.
	/// </summary>
	void CollectLoop() {
		if (!isFinished) {
			Operation op = GenerateCollectOp();
			if (op != null) {
				switch (op.type) {
					case Operation.Type.CONCAT:		// Moving Cards
						MoveData md = (MoveData)op.data;
						mIsRunningAnimate = true;
						FireEvent(EventType.ConcatCardBegin, op);
						Move(md.fromPosition, md.toPosition, false, () => {
							mIsRunningAnimate = false;
							mHistoryOperations.Push(op);
							FireEvent(EventType.ConcatCardEnd, md);
							CollectLoop();
						});
						break;
					case Operation.Type.DRAW:		// Draw Card
						DrawData dd = (DrawData)op.data;
						mIsRunningAnimate = true;
						FireEvent(EventType.DrawCardBegin, dd);
						Draw(dd.drawCount, false, () => {
							mIsRunningAnimate = false;
							mHistoryOperations.Push(op);
							FireEvent(EventType.DrawCardEnd, dd);
							CollectLoop();
						});
						break;
				}
			}
		}
	}
	
	public void AutoCollect() {
		StopHintingAnimate();
		mCurrentState = State.AutoCollecting;
		CollectLoop();
	}

	/// <summary>
	/// Point on the target card that the stick flies to, at the lifted z. For tableau cards it is
	/// near the top edge, half a back padding down, so it lands on the visible strip of a covered
	/// card.
	/// </summary>
	Vector3 GetHitPoint(CardPosition cardPos, GameObject cardObj) {
		SpriteRenderer spriteRenderer = cardObj.GetComponent<CardController>().spriteRenderer;
		Vector3 cardObjPos = cardObj.transform.position;
		Vector2 cardSize = spriteRenderer.size;
		if (cardPos.containerType == ContainerType.TABLEAU) {
			return new Vector3(cardObjPos.x, cardObjPos.y + cardSize.y * 0.5f - tableauVertPaddingBack * 0.5f, takenUpCardPositionZ);
		}
		List<CardModel>[] containers = this[cardPos.containerType];
		if (cardPos.col == 0) {
			return new Vector3(cardObjPos.x, cardObjPos.y, takenUpCardPositionZ);
		}
		// For deck columns other than 0, a row in the last mFrontFacingCardAtDeckCount - 1 slots
		// of the column aims left of centre by half a card width minus half the horizontal
		// padding; other rows aim at the centre.
		if (cardPos.row < containers[cardPos.col].Count && cardPos.row >= containers[cardPos.col].Count + 1 - mFrontFacingCardAtDeckCount) {
			return new Vector3(cardObjPos.x - cardSize.x * 0.5f + deckHorzPadding * 0.5f, cardObjPos.y, takenUpCardPositionZ);
		}
		return new Vector3(cardObjPos.x, cardObjPos.y, takenUpCardPositionZ);
	}

	/// <summary>
	/// Sends one card straight to a foundation and animates a stick striking it; history is cleared
	/// afterwards, so earlier moves can no longer be undone. With cheatWin, face-up tableau cards
	/// are candidates too and the animation steps are shortened to 0.1 seconds.
	/// </summary>
	public void UseMagicStick(bool cheatWin = false) {
		StopHintingAnimate();
		List<CardModel>[] tableau = this[ContainerType.TABLEAU];
		List<CardModel>[] deck = this[ContainerType.DECK];
		CardPosition? cheatOriginPosition = null;
		CardPosition? cheatTargetPosition = null;
		for (int i = 0; i < tableau.Length; i++) {
			for (int j = 0; j < tableau[i].Count; j++) {
				// Among the face-down tableau cards, or all of them with cheatWin, that a
				// foundation would accept when cards on top are ignored, the lowest cardNumber is
				// chosen.
				if (cheatWin || !tableau[i][j].frontIsShown) {
					CardPosition fromPosition = new CardPosition(ContainerType.TABLEAU, i, j);
					Operation op = TryGenerateConcatOperation(fromPosition, ContainerType.FOUNDATION, 1);
					if (op != null) {
						if (cheatOriginPosition == null || this[cheatOriginPosition.Value].cardNumber > tableau[i][j].cardNumber) {
							cheatOriginPosition = new CardPosition(ContainerType.TABLEAU, i, j);
							cheatTargetPosition = ((MoveData)op.data).toPosition;
						}
					}
				}
			}
		}
		if (cheatOriginPosition == null) {
			// The deck is searched only when the tableau gave nothing; later deck matches
			// overwrite earlier ones, so the last match found wins.
			for (int i = 0; i < deck.Length; i++) {
				for (int j = 0; j < deck[i].Count; j++) {
					CardPosition fromPosition = new CardPosition(ContainerType.DECK, i, j);
					Operation op = TryGenerateConcatOperation(fromPosition, ContainerType.FOUNDATION, 1);
					if (op != null) {
						cheatOriginPosition = new CardPosition(ContainerType.DECK, i, j);
						cheatTargetPosition =((MoveData)op.data).toPosition;
					}
				}
			}
		}

		if (cheatOriginPosition != null && cheatTargetPosition != null) {
			// The model changes at once: the card is appended to the foundation and removed from
			// its original row, so any cards above it drop one row in the model before FixCol
			// animates them.
			this[cheatTargetPosition.Value.containerType][cheatTargetPosition.Value.col].Add(this[cheatOriginPosition.Value]);
			this[cheatOriginPosition.Value.containerType][cheatOriginPosition.Value.col].RemoveAt(cheatOriginPosition.Value.row);
			GameObject targetCardObj = GetGameObjectWithCardId(this[cheatTargetPosition.Value].id);
			// Instantiate effect
			string[] sticks = mLeftHand ? new string[] {"ButtonMagicStickLeft"} :
				new string[] {"ButtonMagicStick"};
			Vector3 stickButtonWorldPosition = GameObject.Find(sticks[0]).transform.position;
			stickButtonWorldPosition = new Vector3(stickButtonWorldPosition.x, stickButtonWorldPosition.y, -5f);
			Vector3 stickOffset = new Vector3((mLeftHand ? -1 : 1) * 1.8f, -0.25f, 0);
			GameObject effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/msineffect"), stickButtonWorldPosition,
				Quaternion.Euler(new Vector3(0, 0, 0)));
			ParticleSystem effectPs = effect.GetComponent<ParticleSystem>();
			// Each effect object is destroyed after its duration plus its longest particle
			// lifetime, so its particles can finish first.
			Destroy(effect, effectPs.main.duration + effectPs.main.startLifetime.constantMax);
			// Instantiate stick
			GameObject stick = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/mseffect"), stickButtonWorldPosition + stickOffset,
				Quaternion.Euler(new Vector3(0, 0, 0)));
			// Add Cool Action.
			ActionRunWait waitStick = new ActionRunWait(this, 0.15f);
			// In left-hand mode the stick is mirrored and the spline's middle control points
			// mirror in x, so it curves in from the other side.
			if (mLeftHand) {
				Vector3 scale = stick.transform.localScale;
				scale.x = scale.x * -1f;
				stick.transform.localScale = scale;
			}
			waitStick.doneCallback = (ActionRun a) => {
				stick.SetActive(true);
			};
			Vector3 hitPoint = GetHitPoint(cheatOriginPosition.Value, targetCardObj);
			GameObject splineController = Instantiate(Resources.Load<GameObject>("Prefabs/BezierSpline"));
			BezierSpline bezierSpline = splineController.GetComponent<BezierSpline>();
			bezierSpline.SetControlPoint(0, stickButtonWorldPosition + stickOffset);
			bezierSpline.SetControlPoint(3, hitPoint);
			if (mLeftHand) {
				bezierSpline.SetControlPoint(1, new Vector3(0.5f, -5.5f, hitPoint.z));
				bezierSpline.SetControlPoint(2, new Vector3(2f, 0f, hitPoint.z));
			} else {
				bezierSpline.SetControlPoint(1, new Vector3(-0.5f, -5.5f, hitPoint.z));
				bezierSpline.SetControlPoint(2, new Vector3(-2f, 0f, hitPoint.z));
			}
			ActionRunMoveTo stickMove = new ActionRunMoveTo(this, stick.transform, 
				hitPoint, cheatWin ? 0.1f : 1f);
			stickMove.interpolator = Mathfx.Hermite;
			stickMove.path = bezierSpline;
			stickMove.doneCallback = (ActionRun a) => {
				Destroy(bezierSpline.gameObject);
				UnityArmatureComponent armatureComponent = stick.GetComponent<UnityArmatureComponent>();
				armatureComponent.animation.FadeIn("ms2", -1, -1, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
			};
			ActionRun waitFlashEffectEnd = new ActionRunWait(this, cheatWin ? 0.1f : 0.2f);
			ActionRun flipCardFaceUp = new ActionRunFlip(this, 
				targetCardObj.GetComponent<CardController>().spriteRenderer.transform, new Vector3(0, 90, 0), 
				cheatWin ? 0.1f : 0.25f);
			// The target comes from the foundation position the model now holds; the card is
			// lifted at the start of its move and put down at the end.
			Vector3 cardTargetPos = GetCardTargetWorldPosition(cheatTargetPosition.Value);
			float distance = Vector3.Distance(targetCardObj.transform.position, cardTargetPos) / kMoveMagicStickCardsSpeed;
			ActionRun cardMove = new ActionRunMoveTo(this, targetCardObj.transform, cardTargetPos, cheatWin ? 0.1f : distance);
			List<GameObject> cardList = new List<GameObject>();
			cardList.Add(targetCardObj);
			cardMove.startCallback = (ActionRun a) => TakeUpCards(cardList);
			cardMove.doneCallback = (ActionRun a) => PutDownCards(cardList);
			ActionRun seqAction;
			// A face-up card skips the flip step; a face-down one turns over after the flash and
			// before it travels.
			if (targetCardObj.GetComponent<CardController>().frontShown) {
				seqAction = new ActionRunSequence(this, new ActionRun[] {
					waitStick, stickMove, waitFlashEffectEnd, cardMove
				});
			} else {
				seqAction = new ActionRunSequence(this, new ActionRun[] {
					waitStick, stickMove, waitFlashEffectEnd, flipCardFaceUp, cardMove
				});
			}
			seqAction.Run();
			mIsRunningAnimate = true;
			FireEvent(EventType.ConcatCardUsingMagicStickBegin, cheatOriginPosition.Value);
			// Once the sequence ends, the out effect plays at the stick, the stick is destroyed,
			// input is released, and the whole origin column is re-laid from row 0 to close the
			// gap.
			seqAction.doneCallback = (ActionRun action) => {
				GameObject seffect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/msouteffect"), stick.transform.position - stickOffset,
					Quaternion.Euler(new Vector3(0, 0, 0)));
				ParticleSystem seffectPs = seffect.GetComponent<ParticleSystem>();
				Destroy(seffect, seffectPs.main.startLifetime.constantMax + seffectPs.main.duration);
				Destroy(stick);
				// fix col.
				mIsRunningAnimate = false;
				FixCol(new ColumnPosition(cheatOriginPosition.Value), 0);
				FireEvent(EventType.ConcatCardUsingMagicStickEnd, cheatOriginPosition.Value);
			};
			
			mHistoryOperations.Clear();
		}
		// The usage event is sent for every call without cheatWin, whether or not a card was
		// found.
		if (!cheatWin) {
			AppUtils.UACTrackEvent("solitaire_items_use", GameConstants.UAC_EVENT_ITEM_USE_COUNT);
		}
	}

	/// <summary>
	/// Lifts the cards to takenUpCardPositionZ, each later card one thickness nearer, so the first
	/// card in the list is lowest: three cards get z, z - 0.02 and z - 0.04.
	/// </summary>
	void TakeUpCards(List<GameObject> cards) {
		for (int i = 0; i < cards.Count; i++) {
			cards[i].transform.position = new Vector3(cards[i].transform.position.x, cards[i].transform.position.y,
				takenUpCardPositionZ - i * mCardThickness);
		}
	}

	// *****  Reposition the cards **************
	void PutDownCards(List<GameObject> cards) {
		// Snaps each card to its rest position from the current model, without animation.
		for (int i = 0; i < cards.Count; i++) {
			CardPosition pos = GetCardPositionById(cards[i].GetComponent<CardController>().data.id);
			cards[i].transform.position = GetCardTargetWorldPosition(pos);
			}
	}

	/// <summary>
	/// Animates rows minRow to maxRow of a column to their rest positions; maxRow defaults to 255,
	/// which covers a whole column, and rows past the column end are skipped.
	/// </summary>
	void FixCol(ColumnPosition col, int minRow, int maxRow = 255) {
		List<CardModel> cols = this[col];
		for (int row = minRow; row < cols.Count && row <= maxRow; row++) {
			CardPosition pos = new CardPosition(col.containerType, col.col, row);
			GameObject obj = GetGameObjectWithCardId(this[pos].id);
			Vector3 targetPos = GetCardTargetWorldPosition(pos);
			float distance = Vector3.Distance(obj.transform.position, targetPos) / kFixColSpeed;
			ActionRun moveTo = new ActionRunMoveTo(this, obj.transform, targetPos, distance);
			moveTo.Run();
		}
	}

	/// <summary>
	/// Moves cards between the stock and the face-up pile, changing the model first and then
	/// animating. A count above zero draws, or undraws when reversed; a count of zero recycles the
	/// whole face-up pile into the stock, or restores it when reversed.
	/// </summary>
	void Draw(int drawCount, bool isReversed = false, System.Action animDoneCallback = null) {
		Debug.Log("draw count == " + drawCount + " reversed = " + isReversed);

		// Only recycles change the traverse count: +1 forward, -1 on undo.
		if (drawCount == 0) {
			mDeckTraverseCount += isReversed ? -1 : 1;
		}

		// Get GameObject(s) to operate
		int from;
		int to;
		int moveCount;
		
		if (isReversed) {
			if (drawCount == 0) {
				from = (int)Deck.Col.FREE;
				to = (int)Deck.Col.FACE_UP;
				moveCount = this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FREE)].Count;
			} else {
				// revert a draw
				from = (int)Deck.Col.FACE_UP;
				to = (int)Deck.Col.FREE;
				moveCount = drawCount;
			}
		} else {
			if (drawCount == 0) {
				from = (int)Deck.Col.FACE_UP;
				to = (int)Deck.Col.FREE;
				moveCount = this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count;
			} else {
				// draw cards
				from = (int)Deck.Col.FREE;
				to = (int)Deck.Col.FACE_UP;
				moveCount = drawCount;
			}
		}
		List<GameObject> drawingGameObjList = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, from, 0));
		// The top moveCount cards are taken and reversed. Drawing moves them one at a time off the top,
		// so their order flips. For example, stock [a,b,c] drawn by 3 gives face-up [.., c,b,a].
		List<GameObject> drawObjList = drawingGameObjList.GetRange(drawingGameObjList.Count - moveCount, moveCount);
		drawObjList.Reverse();

		// Get CardModel(s)
		List<CardModel> fromCol = mCards[(int)ContainerType.DECK][from];
		List<CardModel> toCol = mCards[(int)ContainerType.DECK][to];
		List<CardModel> movingCards = fromCol.GetRange(fromCol.Count - moveCount, moveCount);
		movingCards.Reverse();
		toCol.AddRange(movingCards);
		fromCol.RemoveRange(fromCol.Count - moveCount, moveCount);

		int cardCount = drawObjList.Count;
		TakeUpCards(drawObjList);
		// Possibly fix cards
		if (drawCount > 0) {
			// Re-lays the face-up cards that change fan slot. Drawing 3 onto 5 gives faceUpCount
			// 8, and rows 2 to 4 slide back to slot 0. Undoing a draw that leaves 5 re-fans rows 2
			// to 4.
			int faceUpCount = this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP)].Count;
			if (isReversed) {
				FixCol(new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP),
				Mathf.Max(0, faceUpCount - mFrontFacingCardAtDeckCount),
				faceUpCount - 1);
			} else {
				FixCol(new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP),
				Mathf.Max(0, faceUpCount - cardCount - mFrontFacingCardAtDeckCount),
				faceUpCount - 1 - cardCount);
			}
		}

		// Each moving card flips its face when its move starts: stock cards turn face up, and
		// cards going back to the stock turn face down.
		ActionRun.StartCallback translateStart = (ActionRun action) => {
			GameObject obj = ((ActionRunMoveTo)action).targetComponent.gameObject;
			obj.GetComponent<CardController>().frontShown = !obj.GetComponent<CardController>().frontShown;
		};
		// cardCount counts down once per finished move, so the cards are put down and the caller
		// notified only after the last one lands.
		ActionRun.DoneCallback translateDone = (ActionRun action) => {
			cardCount--;
			if (cardCount == 0) {
				PutDownCards(drawObjList);
				if (animDoneCallback != null) {
					animDoneCallback();
				}
			}
		};
		for (int i = 0; i < drawObjList.Count; i++) {
			
			CardPosition cardPos = GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
			var targetPos = GetCardTargetWorldPosition(cardPos);
			targetPos = new Vector3(targetPos.x, targetPos.y, drawObjList[i].transform.position.z);
			// get time and callback.
			float distance = Vector3.Distance(drawObjList[i].transform.position, targetPos) / kDrawCardsSpeed;
			ActionRun translateRun = new ActionRunMoveTo(this, drawObjList[i].transform, targetPos, distance);
			translateRun.startCallback = translateStart;
			translateRun.doneCallback = translateDone;
			translateRun.Run();
		}
		// When the stock ends up empty, the deck controller shows Banned if the traverse limit is
		// reached and Recycle otherwise.
		if (this[new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FREE)].Count == 0) {
			if (HasReachedDeckTraverseLimit()) {
				deckController.state = DeckController.State.Banned;
			} else {
				deckController.state = DeckController.State.Recycle;
			}
		}
	}

	/// <summary>
	/// Turns the card at position over with a 0.25 second ActionRunFlip, +90 degrees forward and
	/// -90 degrees when reversed. The model's face state is not changed here.
	/// </summary>
	void Flip(CardPosition position, bool isReversed = false, System.Action animDoneCallback = null) {
		Debug.Log("flip == " + position + "  reversed = " + isReversed);

		GameObject obj = GetGameObjectWithCardId(this[position].id);
		ActionRun flipRun = new ActionRunFlip(this, 
			obj.GetComponent<CardController>().spriteRenderer.transform, 
			isReversed ? new Vector3(0, -90, 0) : new Vector3(0, 90, 0),
			0.25f);
		flipRun.doneCallback = (ActionRun action) => {
				if (animDoneCallback != null) {
					animDoneCallback();
				}
			};
		flipRun.Run();
	}

	/// <summary>
	/// Moves the run from fromPosition to the top of a column, or the run at toPosition back when
	/// reversed. The model changes at once and the objects then animate to their new rest
	/// positions. Forward moves add to the concat count of the run's first card; reversed moves
	/// subtract from it.
	/// </summary>
	void Move(CardPosition fromPosition, CardPosition toPosition, bool isReversed = false, System.Action animDoneCallback = null) {
		Debug.Log("move from = " + fromPosition + " to = " + toPosition + " reversed = " + isReversed);
		if (isReversed) {
			mCardConcatTimes[this[toPosition].id] -= 1;
		} else {
			mCardConcatTimes[this[fromPosition].id] += 1;
		}
		// Get GameObject(s) to operate
		int fromContainerIndex;
		int fromColIndex;
		int fromRowIndex;
		int toColIndex;
		int toContainerIndex;
		if (isReversed) {
			toContainerIndex = (int)fromPosition.containerType;
			toColIndex = fromPosition.col;
			fromContainerIndex = (int)toPosition.containerType;
			fromColIndex = toPosition.col;
			fromRowIndex = toPosition.row;
		} else {
			fromContainerIndex = (int)fromPosition.containerType;
			fromColIndex = fromPosition.col;
			fromRowIndex = fromPosition.row;
			toContainerIndex = (int)toPosition.containerType;
			toColIndex = toPosition.col;
		}
		// Objects are gathered before the model changes, so the list still matches the source rows
		// being moved.
		List<GameObject> moveObjListFull = GetGameObjectListFromPos(new CardPosition((ContainerType)fromContainerIndex, fromColIndex, 0));
		List<GameObject> moveObjList = moveObjListFull.GetRange(fromRowIndex, moveObjListFull.Count - fromRowIndex);

		// Get CardModel(s)
		List<CardModel> fromCol = mCards[fromContainerIndex][fromColIndex];
		List<CardModel> toCol = mCards[toContainerIndex][toColIndex];
		List<CardModel> movingCards = fromCol.GetRange(fromRowIndex, fromCol.Count - fromRowIndex);
		// Appending to the destination before removing from the source keeps each card in exactly
		// one list once both steps are done.
		toCol.AddRange(movingCards);
		fromCol.RemoveRange(fromRowIndex, fromCol.Count - fromRowIndex);

		TakeUpCards(moveObjList);
		int cardCount = moveObjList.Count;
		// Whenever fromPosition is in the deck, forward or on undo, up to three face-up cards
		// below that row are re-laid, so the fan closes or reopens.
		if (fromPosition.containerType == ContainerType.DECK) {
			// fix deck
			FixCol(new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FACE_UP),
			Mathf.Max(0, fromPosition.row - mFrontFacingCardAtDeckCount), fromPosition.row - 1);
		}
		ActionRun.DoneCallback aniDone = (ActionRun action) => {
			cardCount--;
			if (cardCount == 0) {
				PutDownCards(moveObjList);
				// The foundation effect plays only for forward moves into a foundation, after
				// every card has landed.
				if (!isReversed && toPosition.containerType == ContainerType.FOUNDATION) {
					GameObject baseObj = GetGameObjectAtColBase(new ColumnPosition(toPosition));
					GameObject effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/pokereffect"), baseObj.transform.position, new Quaternion());
					ParticleSystem ps = effect.GetComponent<ParticleSystem>();
					Destroy(effect, ps.main.duration + ps.main.startLifetime.constantMax);
				}
				if (animDoneCallback != null) {
					animDoneCallback();
				}
			}
		};
		for (int i = 0; i < moveObjList.Count; i++) {
			CardPosition cardPos = GetCardPositionById(moveObjList[i].GetComponent<CardController>().data.id);
			Vector3 targetPos = GetCardTargetWorldPosition(cardPos);
			targetPos = new Vector3(targetPos.x, targetPos.y, moveObjList[i].transform.position.z);
			// get time and callback
			float distance = Vector3.Distance(moveObjList[i].transform.position, targetPos) / kMoveCardsSpeed;

			ActionRun moveRun = new ActionRunMoveTo(this, moveObjList[i].transform, targetPos, distance);
			moveRun.doneCallback = aniDone;
			moveRun.Run();
		}

	}

	/// <summary>
	/// Tap handling: a top card tries a foundation first, then any card tries the tableau, taking
	/// the first legal column. Returns true whenever a move was found.
	/// </summary>
	bool AutoMoveCard(int cardId) {
		// find the position of the card
		CardPosition pos = GetCardPositionById(cardId);
		Operation op = null;
		if (pos.row == this[new ColumnPosition(pos)].Count - 1) {
			op = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION);
		}
		if (op == null) {
			op = TryGenerateConcatOperation(pos, ContainerType.TABLEAU);
		}
		
		if (op != null) {
			MoveData md = (MoveData)op.data;
			if (this[md.fromPosition].id == cardId) {
				Debug.Log("auto move");
				if (op.type == Operation.Type.CONCAT) {
					mIsRunningAnimate = true;
					FireEvent(EventType.ConcatCardBegin, md);
					Move(
					md.fromPosition, 
					md.toPosition, false, () => {
						mIsRunningAnimate = false;
						mHistoryOperations.Push(new Operation(Operation.Type.CONCAT, md));
						FireEvent(EventType.ConcatCardEnd, md);
					});
				} else if (op.type == Operation.Type.CONCAT_REVEAL) {
					mIsRunningAnimate = true;
					FireEvent(EventType.ConcatCardAndRevealBegin, md);
					Move(md.fromPosition, md.toPosition, false, () => {
						CardPosition targetPos = new CardPosition(
							md.fromPosition.containerType, 
							md.fromPosition.col, md.fromPosition.row - 1
						);
						FireEvent(EventType.ConcatCardAndRevealStartReveal, md);
						Flip(targetPos, false, () => {
							mIsRunningAnimate = false;
							mHistoryOperations.Push(new Operation(Operation.Type.CONCAT_REVEAL, md));
							FireEvent(EventType.ConcatCardAndRevealEnd, md);
						});
					});
				}
			}
		}
		return op != null;
	}

	/// <summary>
	/// Animates the touching cards back to their rest positions, taken from the unchanged model.
	/// mIsRunningAnimate stays set until the last one lands; an empty list starts nothing.
	/// </summary>
	void MoveCardsback() {
		int cardCount = mTouchingCards.Count;
		List<GameObject> cards = new List<GameObject>(mTouchingCards);
		if (cardCount > 0) {
			mIsRunningAnimate = true;
		}
		ActionRun.DoneCallback aniDone = (ActionRun action) => {
			cardCount--;
			if (cardCount == 0) {
				mIsRunningAnimate = false;
				PutDownCards(cards);
			}
		};
		for (int i = 0; i < mTouchingCards.Count; i++) {
			CardPosition cardPos = GetCardPositionById(mTouchingCards[i].GetComponent<CardController>().data.id);
			Vector3 targetPos = GetCardTargetWorldPosition(cardPos);
				targetPos = new Vector3(targetPos.x, targetPos.y, mTouchingCards[i].transform.position.z);
				// get time and callback
				float distance = Vector3.Distance(mTouchingCards[i].transform.position, targetPos) / kMoveCardsBackSpeed;
				ActionRun moveRun = new ActionRunMoveTo(this, mTouchingCards[i].transform, targetPos, distance);
				moveRun.doneCallback = aniDone;
				moveRun.Run();
		} 
	}

	/// <summary>
	/// Tries each column of the target container in index order, skipping the card's own column,
	/// aiming at the row past its top. The first column that passes TestMove wins, as CONCAT or
	/// CONCAT_REVEAL.
	/// </summary>
	Operation TryGenerateConcatOperation(CardPosition position, ContainerType targetContainerType, int maxCardCount = ushort.MaxValue) {
		List<CardModel>[] containers = this[targetContainerType];
		for (int i = 0; i < containers.Length; i++) {
			if (position.containerType != targetContainerType || i != position.col) {
				CardPosition targetPos = new CardPosition(targetContainerType, i, containers[i].Count);
				MoveResultCode resultCode = TestMove(position, targetPos, maxCardCount);
				if (resultCode == MoveResultCode.OkMove) {
						return new Operation (Operation.Type.CONCAT, new MoveData(position, targetPos));
					} else if (resultCode == MoveResultCode.OkMoveAndReveal) {
						return new Operation(Operation.Type.CONCAT_REVEAL, new MoveData(position, targetPos));
					}
			}
		}
		return null;
	}

	/// <summary>
	/// Yields ids of deck cards in the order they would become the top face-up card: first the
	/// current top, then stock cards that further draws would leave on top. Unless the traverse
	/// limit is reached, it then adds face-up cards that would come on top after a recycle.
	/// </summary>
	IEnumerable<int> GetValidOprandsFromDeck() {
		List<CardModel>[] deck = this[ContainerType.DECK];
		if (deck[(int)Deck.Col.FACE_UP].Count > 0) {
			yield return deck[(int)Deck.Col.FACE_UP][deck[(int)Deck.Col.FACE_UP].Count - 1].id;
		}

		ColumnPosition faceDown = new ColumnPosition(ContainerType.DECK, (int)Deck.Col.FREE);
		// Draw takes the top maxDrawCount stock cards and leaves the deepest one on top, so the
		// tops are rows count - n, count - 2n, and so on down to row 0. With 7 stock cards and
		// draws of 3, the yielded rows are 4, 1 and 0.
		for (int row = deck[0].Count; row != 0;) {
			if (row >= maxDrawCount) {
				row -= maxDrawCount;
			} else {
				row = 0;
			}
			yield return this[faceDown][row].id;
		}
		// The face-up cards below the top come back only through a recycle.
		if (HasReachedDeckTraverseLimit()) {
			yield break;
		}
		// A recycle returns the face-up pile to the stock reversed, so draws of n would bring
		// face-up rows n - 1, 2n - 1, and so on to the top. With 7 face-up cards, an empty stock
		// and n = 3, this yields rows 2 and 5 and stops at 8, past the top already yielded.
		int row2 = -1;
		while (true) {
			row2 += maxDrawCount;
			if (row2 >= deck[(int)Deck.Col.FACE_UP].Count - 1) {
				break;
			}
			yield return deck[(int)Deck.Col.FACE_UP][row2].id;
		}
		// When the stepping ends exactly on the top card, the pass over the recycled cards ends
		// evenly and nothing more follows.
		if (row2 == deck[(int)Deck.Col.FACE_UP].Count - 1) {
			yield break;
		}
		// Otherwise the current stock cards follow the recycled ones, and the leftover draw offset
		// carries into them. In the 7-card example the start is 7 - 1 - 8 + 0 = -2, so nothing
		// more is yielded.
		for (row2 = deck[(int)Deck.Col.FACE_UP].Count - 1 - row2 + deck[(int)Deck.Col.FREE].Count; row2 > 0; row2 -= maxDrawCount) {
			yield return this[faceDown][row2].id;
		}
	}

	/// <summary>
	/// Lazily yields candidate moves in priority order: tableau to tableau, deck to tableau, deck
	/// to foundation, then tableau to foundation. GiveHint and isDeadEnd use only the first.
	/// </summary>
	IEnumerable<Operation> GenerateHints() {
		List<CardModel>[] tableau = this[ContainerType.TABLEAU];
		List<CardModel>[] deck = this[ContainerType.DECK];
		List<CardModel>[] foundation = this[ContainerType.FOUNDATION];
		for (int col = 0; col < tableau.Length; col++) {
			for (int row = 0; row < tableau[col].Count; row++) {
				CardPosition position = new CardPosition(ContainerType.TABLEAU, col, row);
				// Only the lowest face-up card of each column is tried, and the break ends the
				// column after it. A cardNumber 12 at row 0 is skipped, and so is a card whose net
				// concat count is not zero.
				bool isWholeColToOtherEmptyCol = position.row == 0 && this[position].cardNumber == 12;
				if (!isWholeColToOtherEmptyCol && this[position].frontIsShown && GetConcatCount(this[position].id) == 0) {
					Operation operation = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
					if (operation != null) {
						yield return operation;
					}
					break;
				}
			}
		}
		
		// A deck card that fits somewhere but is not the face-up top turns into a DRAW hint, with
		// count 0 when the stock is empty, meaning recycle.
		foreach (int oprand in GetValidOprandsFromDeck()) {
			CardPosition position = GetCardPositionById(oprand);
			Operation moveOperation = TryGenerateConcatOperation(position, ContainerType.TABLEAU, 1);

			// Test if this card is on top
			if (moveOperation != null) {
				if (position.col == (int)Deck.Col.FACE_UP && position.row == deck[position.col].Count - 1) {
					yield return moveOperation;
				} else {
					yield return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : System.Math.Min(maxDrawCount, deck[0].Count)));
				}
			}
		}
		foreach (int oprand in GetValidOprandsFromDeck()) {
			CardPosition position = GetCardPositionById(oprand);
			Operation moveOperation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);

			// Test if this card is on top
			if (moveOperation != null) {
				if (position.col == (int)Deck.Col.FACE_UP && position.row == deck[position.col].Count - 1) {
					yield return moveOperation;
				} else {
					yield return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : System.Math.Min(maxDrawCount, deck[0].Count)));
				}
			}
		}
		// A tableau card the foundation accepts is hinted directly if it is on top. If it is
		// covered, the hint is to move the face-up card just above it to another column, which
		// would uncover it.
		for (int col = 0; col < tableau.Length; col++) {
			for (int row = 0; row < tableau[col].Count; row++) {
				CardPosition position = new CardPosition(ContainerType.TABLEAU, col, row);
				Operation collectOperation = TryGenerateConcatOperation(position, ContainerType.FOUNDATION, 1);
				if (collectOperation != null) {
					// Test if this card is on top
					if (position.row == tableau[position.col].Count - 1) {
						yield return collectOperation;
					} else {
						CardPosition lowerPosition = new CardPosition(ContainerType.TABLEAU, col, row+1);
						if (this[lowerPosition].frontIsShown) {
							Operation moveOperation = TryGenerateConcatOperation(lowerPosition, ContainerType.TABLEAU);
							if (moveOperation != null) {
								yield return moveOperation;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the win animation: throws all 52 foundation cards one by one into random spots, and
	/// makes each foundation base pulse with a glow until CleanCelebrate.
	/// </summary>
	public void ShowCelebrateAnim() {
		List<GameObject> fullDeck = new List<GameObject>(52);
		List<CardModel>[] foundation = this[ContainerType.FOUNDATION];
		// Takes row 12 down to row 0 across all foundation columns, so the top cards are thrown
		// first; every column must hold 13 cards.
		for (int k = 12; k >= 0; k--) {
			for (int i = 0; i < foundation.Length; i++) {
				fullDeck.Add(GetGameObjectWithCardId(foundation[i][k].id));
			}
		}

		GameObject glowPrefab = Resources.Load<GameObject>("Prefabs/Effects/CardGlow");
		GameObject fireworkPrefab = Resources.Load<GameObject>("Prefabs/Effects/Fireworks");
		// World bounds are built around the origin from the orthographic camera: height 2 *
		// orthographicSize and width height * aspect.
		var screenWorldSize = new Vector2(Camera.main.orthographicSize * Camera.main.aspect * 2, Camera.main.orthographicSize * 2);
        var screenWorldBounds = new Rect(new Vector2(-screenWorldSize.x * 0.5f, -screenWorldSize.y * 0.5f), screenWorldSize);
		float boundPaddingLeft = fullDeck[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
		float boundPaddingRight = boundPaddingLeft;
		// Screen top minus this padding leaves the first card's y minus half a card height as the
		// box's upper edge. Targets therefore fall below that card, which keeps ThrowCard's deltaY
		// negative for it.
		float boundPaddingTop = screenWorldBounds.max.y - fullDeck[0].transform.position.y + fullDeck[0].GetComponent<CardController>().spriteRenderer.size.y * 0.5f;
		float boundPaddingBottom = 4;
		Rect boundingBox = new Rect(
			screenWorldBounds.x + boundPaddingLeft,
			screenWorldBounds.y + boundPaddingBottom,
			screenWorldSize.x - boundPaddingLeft - boundPaddingRight,
			screenWorldSize.y - boundPaddingTop - boundPaddingBottom);
		// The enumerator is advanced once, so ScheduleThrowCard finds the first card in Current.
		var itr = fullDeck.GetEnumerator();
		itr.MoveNext();
		ScheduleThrowCard(itr, boundingBox, glowPrefab, fireworkPrefab, 0);
		// Each glow starts fully transparent, then fades to 0.8 and back over one second each way,
		// forever.
		for (int i = 0; i < foundation.Length; i++) {
			GameObject baseObj = GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, i));
			var glow = Instantiate<GameObject>(glowPrefab, baseObj.transform.position, new Quaternion(), baseObj.transform);
			glow.name = "StaticGlow";
			var spriteAccessor = new SpriteRendererAlphaAccessor(glow.GetComponent<SpriteRenderer>());
			spriteAccessor.alpha = 0;

			ActionRun animInAction = new ActionRunAlphaChangeTo(this, spriteAccessor, 0.8f, 1f);
			ActionRun animOutAction = new ActionRunAlphaChangeTo(this, spriteAccessor, 0f, 1f);
			mFadeInAndOut[i] = new ActionRunRepeat(this, new ActionRunSequence(this, new ActionRun[] {
				animInAction, animOutAction
			}), -1);
			mFadeInAndOut[i].Run();
		}
		FireEvent(EventType.CelebrateBegin);
		mIsCelebrateSkipped = false;
		mExplodedCardCount = 0;
	}

	public void CleanCelebrate() {
		for (int i = 0; i < 4; i++) {
			if (mFadeInAndOut[i] != null) {
				mFadeInAndOut[i].Stop();
				mFadeInAndOut[i] = null;
				Destroy(GetGameObjectAtColBase(new ColumnPosition(ContainerType.FOUNDATION, i)).transform.Find("StaticGlow").gameObject);
			}

		}
	}

	/// <summary>
	/// Stops further throws from being scheduled; cards already flying finish. mExplodedCardCount
	/// then stays below 52, so CelebrateEnd does not fire from ThrowCard.
	/// </summary>
	public void SkipCelebrate() {
		mIsCelebrateSkipped = true;
		
	}

	/// <summary>
	/// Waits waitTime, throws the enumerator's current card, and schedules the next one 0.5 seconds
	/// later while cards remain and the celebration is not skipped.
	/// </summary>
	void ScheduleThrowCard(IEnumerator<GameObject> getNext, Rect boundingBox, GameObject glowPrefab, GameObject fireworkPrefab, float waitTime) {

		ActionRunCallFunc.CallFunc throwCard = () => {
			if (!mIsCelebrateSkipped) {
				ThrowCard(getNext.Current, boundingBox, glowPrefab, fireworkPrefab);
				if (getNext.MoveNext()) {
					ScheduleThrowCard(getNext, boundingBox, glowPrefab, fireworkPrefab, 0.5f);
				}

			}
		};
		new ActionRunSequence(this, new ActionRun[] {
			new ActionRunWait(this, waitTime),
			new ActionRunCallFunc(this, throwCard)
		}).Run();
	}

	/// <summary>
	/// Flings one card from rest under downward acceleration to a random point in boundingBox,
	/// spinning it and fading in a glow; on landing the card is hidden and a firework plays.
	/// </summary>
	void ThrowCard(GameObject card, Rect boundingBox, GameObject glowPrefab, GameObject fireworkPrefab) {
		card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, takenUpCardPositionZ);
		Vector3 accel = new Vector3(0, -20);

		float rx = Random.Range(boundingBox.xMin, boundingBox.xMax);
		float ry = Random.Range(boundingBox.yMin, boundingBox.yMax);

		float deltaX = rx - card.transform.position.x;
		float deltaY = ry - card.transform.position.y;
		// From rest, deltaY = 0.5 * accel.y * t^2 gives the flight time: deltaY = -5 with accel.y
		// = -20 gives t = sqrt(0.5), about 0.71 s. xVel then covers deltaX in that time.
		float totalTime = Mathf.Sqrt(2*deltaY/accel.y);
		float xVel = deltaX/totalTime;
		float yVel = 0;

		GameObject glow = GameObject.Instantiate(glowPrefab, card.transform);
		glow.transform.localPosition = new Vector3();
		var spriteRenderer = glow.GetComponent<SpriteRenderer>();
		spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0);
		var newAction = new ActionRunAlphaChangeTo(this, new SpriteRendererAlphaAccessor(glow.GetComponent<SpriteRenderer>()), 1, totalTime * 0.8f);
		newAction.Run();

		// Rotates 90 degrees every 0.1 seconds with no end count; the actions are bound to the
		// card's controller rather than to this view.
		ActionRunRepeat action = new ActionRunRepeat(card.GetComponent<CardController>(), 
			new ActionRunRotateBy(card.GetComponent<CardController>(), card.transform, new Vector3(0, 0, 90), 0.1f), -1);
		action.Run();
		ActionRun throwAction = new ActionRunThrow(card.GetComponent<CardController>(),
			card.transform, new Vector3(xVel, yVel), accel, totalTime);
		throwAction.doneCallback = (ActionRun a) => { card.SetActive(false);
			ParticleSystem firework = GameObject.Instantiate(fireworkPrefab, card.transform.position, new Quaternion()).GetComponent<ParticleSystem>();
			SoundManager.GetInstance().PlayAudio(SoundManager.AUDIO_SOURCE_CELEBRATE_FIREWORK, "firework");
			Destroy(firework.gameObject, firework.main.duration + firework.main.startLifetime.constantMax);
			mExplodedCardCount++;
			// The 52nd landing fires CelebrateEnd.
			if (mExplodedCardCount == 52) {
				FireEvent(EventType.CelebrateEnd);
			}
		};
		throwAction.Run();
	}

	/// <summary>
	/// Called through the preference listener registered in Awake: updates the controllers and the
	/// visible stick, then snaps every card to its position for the new hand mode.
	/// </summary>
	public void OnHandModeChange(string key) {
		Debug.Log("OnHandModeChange");
		mLeftHand = Prefs.Instance.GetBool(key);
		deckController.UpdateHandMode(mLeftHand);
		tableauController.UpdateHandMode(mLeftHand);
		foundationController.UpdateHandMode(mLeftHand);

		magicStickLeft.SetActive(mLeftHand);
		magicStickRight.SetActive(!mLeftHand);

		RepositionCardOnModeChange();
	}

	/// <summary>
	/// Places every card instantly at its rest position from the current model, without animation.
	/// </summary>
	void RepositionCardOnModeChange() {
		int enumsLen = System.Enum.GetNames(typeof(ContainerType)).Length;
		for (int i = 0; i < enumsLen; i++) {
			List<CardModel>[] cardArr = this[(ContainerType)i];
			for (int j = 0; j < cardArr.Length; j++) {
				for (int k = 0; k < cardArr[j].Count; k++) {
					int cardId = cardArr[j][k].id;
					CardPosition pos = GetCardPositionById(cardId);
					Vector3 worldPos = GetCardTargetWorldPosition(pos);
					GameObject obj = GetGameObjectWithCardId(cardId);
					obj.transform.position = worldPos;
				}
			}
		}
	}

	// ********* Debug **********
	public override string ToString() {
		// Debug dump listing each container column and its cards from bottom to top, one column
		// per line.
		string retString = "game view\n....";
		for (int i = 0; i < mCards.Length; i++) {
			for (int j = 0; j < mCards[i].Length; j++) {
				retString += string.Format("{0}[{1}]: ", (ContainerType)i, j);
				for (int k = 0; k < mCards[i][j].Count; k++) {
					retString += mCards[i][j][k];
					if (k < mCards[i][j].Count - 1) {
						retString += "  ";
					}
				}
				retString += '\n';
			}
		}
		return retString;
	}
}

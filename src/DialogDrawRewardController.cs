/*
 * Plays a pick-a-card reward. Four face-down cards fade in one after another. The player picks
 * one, its reward is redeemed at once and it flips, then the other three flip and fade out. The
 * picked card then moves and scales up at the focus point before the button fades in. Each stage
 * starts when a counter of running animations, set to the number of cards it waits on, reaches
 * zero. The back key cannot cancel the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogDrawRewardController : DialogController
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private RectTransform focusPoint;
    [SerializeField]
    private RectTransform panelDrawCard;
    /// <summary>
    /// Cards still fading in; clicks are ignored until this reaches 0. With 0.2 s staggers and 0.2
    /// s fades, the last card finishes after 0.8 s.
    /// </summary>
    private int mDrawCardFadingInCount = 0;
    /// <summary>
    /// Unselected cards still flipping; the third to finish starts the fade-out one second later.
    /// </summary>
    private int mDrawCardFlipCount = 0;
    /// <summary>
    /// Unselected cards still fading out; the last one to finish calls FocusOnSelectedCard.
    /// </summary>
    private int mDrawCardFadingOutCount = 0;

    public override bool backCancelable
    {
        get
        {
            return false;
        }
    }

    protected override void Start()
    {
        InitPanelDrawCards();

        base.Start();
    }

    private void InitPanelDrawCards()
    {
        button.gameObject.SetActive(false);

        mDrawCardFadingInCount = 4;
        // Called once before the four GetRandomReward draws below.
        RewardCardController.InitRandomState();

        for (int i = 1; i <= 4; ++i)
        {
            Transform cardTransform = panelDrawCard.Find("Card" + i);
            CanvasGroupAlphaAccessor accessor = new CanvasGroupAlphaAccessor(cardTransform.GetComponent<CanvasGroup>());
            ActionRunWait wait = new ActionRunWait(this, (i - 1) * 0.2f);
            // Alpha is zeroed at once so each card stays hidden during its wait; card i waits (i -
            // 1) × 0.2 s.
            accessor.alpha = 0.0f;
            new ActionRunSequence(this, wait, new ActionRunAlphaChangeTo(this, accessor, 1.0f, 0.2f), new ActionRunCallFunc(this, () => { mDrawCardFadingInCount--; })).Run();

            RewardCardController rewardCard = cardTransform.GetComponent<RewardCardController>();
            rewardCard.Init(RewardCardController.GetRandomReward(1f));
            // Each card's back button passes that card to OnClickDrawCard.
            rewardCard.cardBackButton.onClick.AddListener(() => OnClickDrawCard(rewardCard));
        }
    }

    private void OnClickDrawCard(RewardCardController selectedCard)
    {
        if (mDrawCardFadingInCount == 0)
        {
            selectedCard.selected = true;
            // The reward is redeemed at the moment of choice, before any flip starts.
            AquireReward(selectedCard);

            // Every card back is disabled so a second pick cannot start another sequence.
            for (int i = 1; i <= 4; ++i)
            {
                RewardCardController card = panelDrawCard.Find("Card" + i).GetComponent<RewardCardController>();
                card.cardBackButton.interactable = false;
            }
            ActionRunFlip flipAction = new ActionRunFlip(this, selectedCard.transform, new Vector3(0, 90, 0), 0.5f);
            ActionRunCallFunc flipUnselectedCards = new ActionRunCallFunc(this, () => FlipUnselectedCards(selectedCard));
            new ActionRunSequence(this, flipAction, new ActionRunWait(this, 0.5f), flipUnselectedCards).Run();
        }
    }

    private void FlipUnselectedCards(RewardCardController selectedCard)
    {
        float flipDt = 0.5f;
        mDrawCardFlipCount = 3;
        int unselectdCount = 0;

        for (int i = 1; i <= 4; ++i)
        {
            RewardCardController card = panelDrawCard.Find("Card" + i).GetComponent<RewardCardController>();
            if (card != selectedCard)
            {
                // The three unselected cards start flipping at 0, 0.375 and 0.75 s.
                ActionRunWait wait = new ActionRunWait(this, flipDt * 0.75f * unselectdCount++);
                ActionRunFlip cardFlip = new ActionRunFlip(this, card.transform, new Vector3(0, 90, 0), flipDt);
                new ActionRunSequence(this, wait, cardFlip, new ActionRunCallFunc(this,
                    () =>
                    {
                        mDrawCardFlipCount--;
                        if (mDrawCardFlipCount == 0)
                        {
                            new ActionRunSequence(this,
                                new ActionRunWait(this, 1.0f),
                                new ActionRunCallFunc(this, () => FadeOutUnSelectedCards(selectedCard))
                            ).Run();
                        }
                    })).Run();
            }
        }
    }

    private void FadeOutUnSelectedCards(RewardCardController selectedCard)
    {
        mDrawCardFadingOutCount = 3;
        int unselectdCount = 0;
        for (int i = 1; i <= 4; ++i)
        {
            RewardCardController card = panelDrawCard.Find("Card" + i).GetComponent<RewardCardController>();
            if (card != selectedCard)
            {
                // The fades start at 0, 0.2 and 0.4 s.
                ActionRunWait wait = new ActionRunWait(this, 0.2f * unselectdCount++);
                ActionRunAlphaChangeTo cardFadeOut = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 0, 0.2f);
                new ActionRunSequence(this, wait, cardFadeOut, new ActionRunCallFunc(this, () =>
                {
                    mDrawCardFadingOutCount--;
                    if (mDrawCardFadingOutCount == 0)
                    {
                        FocusOnSelectedCard(selectedCard);
                    }
                })).Run();
            }
        }
    }

    private void FocusOnSelectedCard(RewardCardController selectedCard)
    {
        // Setting the parent keeps the card's world position, so the move starts where the card
        // was and ends on the focus point as it scales up.
        selectedCard.transform.parent = focusPoint;
        ActionRunMoveTo cardMove = new ActionRunMoveTo(this, selectedCard.transform, focusPoint.position, 0.5f);
        ActionRunScaleTo cardScale = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(1.32f, 1.36f, 1f), 0.5f);
        new ActionRunSequence(this, new ActionRunSpawn(this, cardMove, cardScale), new ActionRunCallFunc(this, () =>
        {
            // The button fades in from alpha 0 over 0.5 s after the move and scale finish.
            button.gameObject.SetActive(true);
            UIImageAlphaAccessor accessor = new UIImageAlphaAccessor(this.button.GetComponent<Image>());
            accessor.alpha = 0;
            new ActionRunAlphaChangeTo(this, accessor, 1, 0.5f).Run();
        })).Run();
    }

    private void AquireReward(RewardCardController selectedCard)
    {
        RewardCardController.RedeemChestReward(selectedCard.reward);
    }
}

/*
 * Deals a reproducible layout from a game number: seeding Unity's random generator with that
 * number makes the same number always produce the same tableau and stock. PutCardsInFoundations
 * separately fills four foundation columns with complete suits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NumberedBasicGameData : BasicGameData
{
    protected int mGameNumber;

    public NumberedBasicGameData(int maxDrawCount, int gameNumber) : base(maxDrawCount)
    {
        this.mGameNumber = gameNumber;
    }

    public int gameNumber
    {
        get { return mGameNumber; }
    }

    public override void DealCards()
    {
        int cardCount = 52;
        // Each card id equals its value, 0 to 51; CardModel decodes value v as suit v % 4 and rank
        // v / 4.
        int[] cardIds = new int[52];
        for (int i = 0; i < 52; i++)
        {
            cardIds[i] = i;
        }

        // Note: Rand.Range is exclusive of the max value

        UnityEngine.Random.InitState(this.gameNumber);
        
        // Set tableau
        List<CardModel>[] tableau = cards[(int)ContainerType.TABLEAU];
        List<CardModel>[] stock = cards[(int)ContainerType.DECK];
        for (int i = 0; i < 7; i++)
        {
            for (int row = 0; row <= i; row++)
            {
                // Draw without replacement: pick one of the cardCount remaining ids, then move the
                // last remaining id into the used slot. Column i receives i + 1 cards, so 28 go to
                // the tableau and the other 24 to the stock.
                int pos = UnityEngine.Random.Range(0, cardCount);
                tableau[i].Add(new CardModel(cardIds[pos], cardIds[pos], false));
                cardIds[pos] = cardIds[--cardCount];
            }
        }

        // Set stock
        while (cardCount > 0)
        {
            int pos = UnityEngine.Random.Range(0, cardCount);
            stock[0].Add(new CardModel(cardIds[pos], cardIds[pos], false));
            cardIds[pos] = cardIds[--cardCount];
        }

        // Show front of tableau cards
        for (int row = 0; row < 7; row++)
        {
            // The last card added to column row sits at index row, so only the top card of each
            // column is turned face up.
            tableau[row][row].frontIsShown = true;
        }
    }

    public void PutCardsInFoundations()
    {
        List<CardModel>[] foundations = cards[(int)ContainerType.FOUNDATION];
        for (int col = 0; col < 4; col++)
        {
            for (int row = 0; row < 13; row++)
            {
                // Value col + row * 4 gives suit col and rank row, so foundation column col holds
                // one suit from Ace (row 0) to King (row 12), all face up; e.g. col 1, row 12 is
                // value 49.
                foundations[col].Add(new CardModel(col + row * 4, col + row * 4, true));
            }
        }
    }
}

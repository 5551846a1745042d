/*
 * Deals one of three fixed tableau layouts, chosen by presetIndex (valid range 0 to 2), by parsing
 * each card from text. It then shuffles the 24 cards the tableau leaves unused into the stock,
 * with Unity's random generator seeded by the index, so each preset always gives the same stock.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PresetTableauCardsGameData : BasicGameData
{
    private int mPresetIndex;

    /// <summary>
    /// Each preset lists seven columns separated by '|'. Each card is [sign rank suit], '+' face up
    /// and '-' face down, and column n holds n cards with only the last one face up.
    /// </summary>
    private readonly string[] presetTableu = new string[] {
        "[+JD]|" + "[-JS][+4C]|" + "[-QS][-5H][+9S]|" + "[-JC][-10S][-KC][+6D]|" + "[-KD][-4H][-7C][-5C][+AH]|" +
            "[-4D][-3C][-3H][-AC][-7D][+10C]|" + "[-8H][-JH][-QD][-2H][-10H][-8D][+QH]",
        "[+4C]|" + "[-3H][+KS]|" + "[-JC][-AH][+3D]|" + "[-6C][-3C][-JH][+6H]|" + "[-6S][-4S][-AS][-AC][+5S]|" +
            "[-10D][-7H][-2D][-8H][-2H][+KD]|" + "[-7S][-JS][-JD][-9C][-9D][-10H][+5H]",
        "[+9S]|" + "[-10H][+KH]|" + "[-JC][-JD][+7C]|" + "[-8S][-AS][-8H][+QC]|" + "[-10S][-7D][-QH][-8D][+4D]|" +
            "[-10D][-7S][-4H][-4S][-7H][+5D]|" + "[-4C][-3C][-JH][-6C][-KS][-AH][+AD]",
    };

    public PresetTableauCardsGameData(int maxDrawCount, int presetIndex) : base(maxDrawCount)
    {
        mPresetIndex = presetIndex;
    }

    public int presetIndex
    {
        get { return mPresetIndex; }
    }

    public override void DealCards()
    {
        string theTableau = presetTableu[mPresetIndex];
        bool[] theTableauCards = new bool[52];
        int countOfStockCards = 52;

        // Set tableau
        List<CardModel>[] tableau = cards[(int)ContainerType.TABLEAU];
        List<CardModel>[] stock = cards[(int)ContainerType.DECK];
        int idxOpenSquare = -1, idxCloseSquare = -1;
        for (int i = 0; i < 7; i++)
        {
            while (true)
            {
                // The search for the next card starts after the previous ']', or past the '|'
                // skipped below.
                idxOpenSquare = theTableau.IndexOf('[', idxCloseSquare + 1);
                idxCloseSquare = theTableau.IndexOf(']', idxOpenSquare + 1);

                // E.g. "-JS": suit S is index 3 and rank J is index 10, so value = 3 + 10 * 4 =
                // 43, face down; the card id is also 43.
                CardModel.FromString(theTableau.Substring(idxOpenSquare + 1, idxCloseSquare - idxOpenSquare - 1), out int value, out bool frontShown);
                // Marking dealt values lets the stock collect exactly the cards the tableau does
                // not use.
                theTableauCards[Mathf.Abs(value)] = true;
                --countOfStockCards;

                tableau[i].Add(new CardModel(Mathf.Abs(value), value, frontShown));

                // A column ends at '|' or at the end of the string
                if (idxCloseSquare >= theTableau.Length - 1 || theTableau[idxCloseSquare + 1] == '|')
                {
                    // Steps past the '|' so the next search for '[' starts in the following
                    // column.
                    ++idxCloseSquare;
                    break;
                }
            }
        }

        // Set stock

        int[] stockCards = new int[countOfStockCards];
        int countOfNewStockCards = 0;

        // Unused values are gathered in ascending order before shuffling.
        for (int i = 0; i < theTableauCards.Length; ++i)
        {
            if (!theTableauCards[i])
            {
                stockCards[countOfNewStockCards++] = i;
            }
        }

        UnityEngine.Random.InitState(mPresetIndex);
        while (countOfNewStockCards > 0)
        {
            // Same draw without replacement as NumberedBasicGameData: pick a slot, then fill it
            // with the last remaining value.
            int pos = UnityEngine.Random.Range(0, countOfNewStockCards);
            stock[0].Add(new CardModel(stockCards[pos], stockCards[pos], false));
            stockCards[pos] = stockCards[--countOfNewStockCards];
        }
    }
}

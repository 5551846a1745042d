/*
 * Holds a card layout as three containers of columns, each column a List of CardModel, addressed
 * by container, column and row through three indexers. The constructor builds only empty columns;
 * a subclass fills them in DealCards, which callers must invoke after construction.
 * GetCardPositionById searches the whole layout for a card id, and Equals compares two layouts
 * card by card.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public abstract class BasicGameData : IBasicGameData
{
    // Indexed by ContainerType and position.
    protected List<CardModel>[][] cards;

    // Must be called after construction
    public abstract void DealCards();

    public BasicGameData(int drawCount)
    {
        this.drawCount = drawCount;
        // Only the outer array is sized here; InitEmptyContainers then creates each container's
        // column array and empty lists, so the indexers work before any card is dealt.
        cards = new List<CardModel>[containerCount][];
        InitEmptyContainers();
    }

    // IBasicGameData implementation

    public int containerCount { get { return 3; } }

    public int drawCount { get; set; }

    public CardModel this[CardPosition position]
    {
        get
        {
            // There are no bounds checks here: a row at or beyond the column's Count makes the
            // List throw ArgumentOutOfRangeException.
            return cards[(int)position.containerType][position.col][position.row];
        }

        set
        {
            cards[(int)position.containerType][position.col][position.row] = value;
        }
    }

    public List<CardModel> this[ColumnPosition position]
    {
        get
        {
            return cards[(int)position.containerType][position.col];
        }

        set
        {
            cards[(int)position.containerType][position.col] = value;
        }
    }

    public List<CardModel>[] this[ContainerType container]
    {
        get
        {
            return cards[(int)container];
        }

        set
        {
            cards[(int)container] = value;
        }
    }

    /// <summary>
    /// Scans containers, then columns, then rows, and returns the first match; e.g. a card at
    /// container 2, column 3, row 1 yields CardPosition((ContainerType)2, 3, 1). An id that is not
    /// found yields a default CardPosition.
    /// </summary>
    public CardPosition GetCardPositionById(int id)
    {
        for (int containerNum = 0; containerNum < cards.Length; containerNum++)
        {
            List<CardModel>[] container = cards[containerNum];
            for (int colNum = 0; colNum < container.Length; colNum++)
            {
                List<CardModel> col = container[colNum];
                for (int rowNum = 0; rowNum < col.Count; rowNum++)
                {
                    if (id == col[rowNum].id)
                    {
                        return new CardPosition((ContainerType)containerNum, colNum, rowNum);
                    }
                }
            }
        }
        return new CardPosition();
    }

    protected void InitEmptyContainers()
    {
        // Column counts by container index: container 0 gets 2 columns, 1 gets 4 and 2 gets 7,
        // which gives exactly containerCount containers.
        int[] COL_COUNT = { 2, 4, 7 };

        for (int containerNum = 0; containerNum < COL_COUNT.Length; containerNum++)
        {
            cards[containerNum] = new List<CardModel>[COL_COUNT[containerNum]];
            for (int colNum = 0; colNum < COL_COUNT[containerNum]; colNum++)
            {
                cards[containerNum][colNum] = new List<CardModel>();
            }
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        BasicGameData other = obj as BasicGameData;
        if (other == null)
            return false;

        for (int i = 0; i < this.containerCount; i++)
        {
            ContainerType containerType = (ContainerType)i;
            for (int j = 0; j < this[containerType].Length; j++)
            {
                List<CardModel> col0 = this[containerType][j];
                // The other layout's columns are read at the same indices, so this relies on both
                // layouts having the column counts set by InitEmptyContainers.
                List<CardModel> col1 = other[containerType][j];
                if (col0.Count != col1.Count)
                {
                    return false;
                }
                for (int k = 0; k < col0.Count; k++)
                {
                    // CardModel.Equals compares the encoded value, which includes face-up state
                    // but not id, so two layouts match when the same cards lie the same way up in
                    // the same places.
                    if (!col0[k].Equals(col1[k]))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}

/*
 * Immutable record of a move from one CardPosition to another, with ToString printing container,
 * column and row for both ends.
 */
using UnityEngine;

public class MoveData
{
    private CardPosition mFromPosition;
    private CardPosition mToPosition;

    public MoveData(CardPosition fromPosition, CardPosition toPosition)
    {
        this.mFromPosition = fromPosition;
        this.mToPosition = toPosition;
    }

    public CardPosition fromPosition
    {
        get { return this.mFromPosition; }
    }

    public CardPosition toPosition
    {
        get { return this.mToPosition; }
    }

    public override string ToString()
    {
        return string.Format("[Move Cards: from = {0},{1},{2} to = {3},{4},{5}]", fromPosition.containerType, fromPosition.col, fromPosition.row, toPosition.containerType, toPosition.col, toPosition.row);
    }
}

/*
 * Identifies one column inside a container, leaving out the row so that every card in that column
 * gives an equal value.
 */
using UnityEngine;

public struct ColumnPosition
{
	public ContainerType containerType;
	public int col;

	public ColumnPosition(ContainerType containerType, int col)
	{
		this.containerType = containerType;
		this.col = col;
	}

	/// <summary>
	/// Keeps the container and column and drops the row, so cards at any row of one column map to
	/// the same ColumnPosition.
	/// </summary>
	public ColumnPosition (CardPosition cardPosition)
	{
		this.containerType = cardPosition.containerType;
		this.col = cardPosition.col;
	}

	public static bool operator == (ColumnPosition p1, ColumnPosition p2)
	{
		return p1.containerType == p2.containerType &&
			p1.col == p2.col;
	}
	
	/// <summary>
	/// Written separately from ==, so it must stay the exact inverse of == whenever either one
	/// changes.
	/// </summary>
	public static bool operator != (ColumnPosition p1, ColumnPosition p2)
	{
		return p1.containerType != p2.containerType ||
			p1.col != p2.col; 
	}
	
	public override string ToString ()
	{
		return string.Format ("[ColumnPosition] == {0},{1}", containerType, col);
	}
	
	/// <override>
	/// WARNING, don't invoke this!  Cheesy hack.
	/// </overrideProvide>
	public override bool Equals (object obj)
	{
		return base.Equals (obj);
	}
	
	/// <override>
	/// WARNING, don't invoke this!  Cheesy hack.
	/// </overrideProvide>
	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}
}

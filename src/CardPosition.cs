/*
 * Identifies the slot a card occupies by its container, column and row, as a value type that is
 * compared field by field with == and != and printed as text with ToString.
 */
using UnityEngine;


public struct CardPosition
{
	public ContainerType containerType;
	// For stock, column is ignored.
	// For reserve, row is ignored.
	public int col;
	public int row;
	
	/// <summary>
	/// Construct a CardPosition.
	/// </summary>
	/// <param name="containerType">Container.</param>
	/// <param name="col">For stock, put '0' - column doesn't matter for stock. For reserve, this is column.</param>
	/// <param name="row">For stock, this is the stock-row.  For reserve, the reserve-row.</param>
	public CardPosition (ContainerType containerType, int col, int row)
	{
		this.containerType = containerType;
		this.col = col;
		this.row = row;
	}
		
	/// <summary>
	/// Positions match only when container, column and row all match, so a stock card at column 0
	/// and one at column 1 differ; this is why stock positions take column 0.
	/// </summary>
	public static bool operator == (CardPosition p1, CardPosition p2)
	{
		return p1.containerType == p2.containerType &&
		p1.col == p2.col &&
		p1.row == p2.row;
	}
	
	public static bool operator != (CardPosition p1, CardPosition p2)
	{
		return !(p1 == p2);
	}
	
	public override string ToString ()
	{
		return string.Format ("[CardPosition] == {0},{1},{2}", containerType, col, row);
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

/*
 * Serializable description of one theme item as filled by ThemeParser.GetBean, with numeric fields
 * starting at -1 until set.
 */
using UnityEngine;
using System;
[Serializable]
public class ThemeBean {
	public int id = -1;
	public int bundleType = -1;
	public ThemeConfigType type;
	public int sourceId = -1;
	public int price = -1;
	public int winCount = -1;
	public string thumbUrl = String.Empty;
	public string downUrl = String.Empty;
	public int tab;
	public int weight = -1;

	public override string ToString ()
	{
		return "[ThemeBean]{ id : "+ id + " ,bundleType = "+ bundleType +" ,type = "+ type.ToString ()+" ,sourceId = "+ sourceId + " ,price = "+ price + " ,tab = " + tab + " ,weight = "+ weight + " ,winCount = " + winCount + " ,thumbUrl = "+ thumbUrl + " ,downUrl = "+ downUrl +"}";
	}

	/// <summary>
	/// Equality compares hash codes, which are the id alone, so two beans with the same id are
	/// equal whatever their other fields hold.
	/// </summary>
	public override bool Equals (object obj)
	{
		if(obj is ThemeBean)
		{
			ThemeBean bean = (ThemeBean)obj;
			return this.GetHashCode() == bean.GetHashCode();
		}
		return false;
	}

	public override int GetHashCode ()
	{
		return this.id;
	}

	
}

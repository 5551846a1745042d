using System.Collections.Generic;

/// <summary>
/// The beans of one store type: hot and new come only from the store list; hasLoadNetData tells
/// whether that list has been loaded.
/// </summary>
public class ThemeBeanResult
{
    public List<ThemeBean> allList = new List<ThemeBean>();
    public List<ThemeBean> hotList = new List<ThemeBean>();
    public List<ThemeBean> newList = new List<ThemeBean>();
    public bool hasLoadNetData;
}

using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Reads a store response: list_hot, list_new and list_all, each with contents[].contentInfo
/// holding pkgname ("com.solitaire." + theme id), price ("Free" reads as 0), preview and downurl.
/// </summary>
public class ThemeStoreParaser
{
    public static ThemeBeanResult GetThemeBeanResult(string json)
    {
        JSONNode root = JSON.Parse(json);
        ThemeBeanResult result = new ThemeBeanResult();
        result.hotList = GetBeans(root[ThemeConstants.RESULT_JSON_KEY_HOT]);
        result.newList = GetBeans(root[ThemeConstants.RESULT_JSON_KEY_NEW]);
        result.allList = GetBeans(root[ThemeConstants.RESULT_JSON_KEY_ALL]);
        result.hasLoadNetData = true;
        return result;
    }

    /// <summary>
    /// Bundle type, config type and source come from the id as in ThemeParser.GetBean; price and
    /// urls come from the store, not from the local config.
    /// </summary>
    static List<ThemeBean> GetBeans(JSONNode module)
    {
        List<ThemeBean> beans = new List<ThemeBean>();
        JSONArray contents = module[ThemeConstants.RESULT_JSON_KEY_CONTENTS].AsArray;
        for (int i = 0; i < contents.Count; i++)
        {
            JSONNode info = contents[i][ThemeConstants.RESULT_JSON_KEY_CONTENTS_INFO];
            string id = ((string)info[ThemeConstants.REUSLT_JSON_KEY_INNER_ID]).Substring(ThemeConstants.ITEM_STORE_PREFIX.Length);
            ThemeBean bean = new ThemeBean();
            int.TryParse(id, out bean.id);
            bean.bundleType = ThemeParser.GetBundleType(id);
            bean.type = ThemeParser.GetConfigType(id);
            bean.sourceId = ThemeParser.GetSourceId(id);
            int.TryParse((string)info[ThemeConstants.RESULT_JSON_KEY_INNER_PRICE], out bean.price);
            bean.thumbUrl = info[ThemeConstants.RESULT_JSON_KEY_INNER_THUMB];
            bean.downUrl = info[ThemeConstants.REUSLT_JSON_KEY_INNER_URL];
            beans.Add(bean);
        }
        return beans;
    }
}

/*
 * Reads two bundled JSON tables from Resources, each under the "array" key, and caches them in
 * static fields once loaded. The source table lists, per theme type, which local theme IDs exist.
 * The config table holds per-item price, win requirement, tab and weight, and is indexed by id in
 * a dictionary built while loading. ThemeParser reads it for local beans, and GetItemReachWinCount
 * picks the next win-count reward.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class ThemeLocalConfigReader
{
	public const string CONFIG_KEY_ID = "id";
	public const string CONFIG_KEY_PRICE = "price";
	public const string CONFIG_KEY_WIN_COUNT = "win";
	public const string CONFIG_KEY_TAB = "tab";
	public const string CONFIG_KEY_WEIGHT = "weight";
	private const string SOURCE_JSON = "Excel2Json/theme_source";
	private const string CONFIG_JSON = "Excel2Json/theme_config";
	private const string EXCEL_KEY = "array";
	/// <summary>
	/// 缓存
	/// </summary>
	static JSONArray mSourceJson;
	static JSONArray mConfigJson;
	static Dictionary<string, JSONClass> mConfigDic;
	private static char[] DATA_SPLITOR = new char[] { ',' };
	/// <summary>
	/// lazy读取
	/// </summary>
	/// <returns>The local source array.</returns>
	private static JSONArray GetSourceJson()
	{
		if (mSourceJson == null)
		{
			
			//读取json
			TextAsset textAsset = Resources.Load<TextAsset>(SOURCE_JSON);
			JSONClass result = JSON.Parse(textAsset.text).AsObject;
			
			//获取数据
			mSourceJson = result[EXCEL_KEY].AsArray;
		}
		return mSourceJson;
		
	}
	/// <summary>
	/// lazy读取
	/// </summary>
	/// <returns>The local config array.</returns>
	private static JSONArray GetConfigJson()
	{
		if (mConfigJson == null)
		{
			
			//读取json
			TextAsset textAsset = Resources.Load<TextAsset>(CONFIG_JSON);
			JSONClass result = JSON.Parse(textAsset.text).AsObject;
			
			//获取数据
			mConfigJson = result[EXCEL_KEY].AsArray;
			// The dictionary is filled only here, so lookups must go through GetConfigJson first;
			// Dictionary.Add throws if two rows share an id.
			mConfigDic = new Dictionary<string, JSONClass>();
			for (int i = 0; i < mConfigJson.Count; i++)
			{
				mConfigDic.Add(mConfigJson[i][CONFIG_KEY_ID], mConfigJson[i].AsObject);
			}
		}
		return mConfigJson;
		
	}
	
	/// <summary>
	/// 获取某个类型的数据
	/// </summary>
	/// <returns>The local resource array.</returns>
	/// <param name="type">Type.</param>
	public static string[] GetLocalResourceArray(ThemeConfigType type)
	{
		JSONClass result = GetSourceJson()[0].AsObject;
		
		string content = result[type.ToString()];
		// Items are comma-separated, each a single ID or an inclusive range. Example: "5,10-12"
		// yields 5, 10, 11, 12; a range whose end is below its start adds nothing.
		string[] contents = content.Split(DATA_SPLITOR);
		List<string> ids = new List<string>();
		//中间可能有-号
		foreach (string item in contents)
		{
			if (item.Contains("-"))
			{	//起始索引 -号前面的数字
				string[] source = item.Split('-');
				int startId = int.Parse(source[0]);
				int endId = int.Parse(source[1]);
				
				for (int i = 0; i <= (endId - startId); i++)
				{
					ids.Add((startId + i) + "");//起始索引加偏移
				}
				
			}
			else
			{
				ids.Add(item);
			}
		}
		return ids.ToArray();
		
	}
	/// <summary>
	/// 获取单个json
	/// </summary>
	/// <returns>The item config.</returns>
	/// <param name="id">Identifier.</param>
	public static JSONClass GetItemConfig(string id)
	{
		
		// Reading the first element forces the lazy load that fills mConfigDic; TryGetValue then
		// overwrites result, with null when the id is absent.
		JSONClass result = GetConfigJson()[0].AsObject;
		mConfigDic.TryGetValue(id, out result);
		return result;
	}
	/// <summary>
	/// 获取win value 满足条件的最小的json
	/// </summary>
	/// <returns>The item reach win count.</returns>
	public static JSONClass GetItemReachWinCount()
	{
		// Returns the unowned item with the smallest non-negative win requirement the player has
		// met, or null. Example: 10 wins and unowned items needing 3, 8 and 12 give the one
		// needing 3; on a tie the earlier row is kept.
		int playerWinCount = Prefs.Instance.GetInt("win_count");
		JSONArray json = GetConfigJson();
		JSONClass resultJson = null;
		for (int i = 0; i < json.Count; i++)
		{
			
			int id = json[i][CONFIG_KEY_ID].AsInt;
			//排除已获取
			if (OwnedItems.GetInstance().GetOwnedCount(id) > 0)
			{
				continue;
			}
			int requiredWinCount = json[i][CONFIG_KEY_WIN_COUNT].AsInt;
			//win条件小于0 不参与
			if (requiredWinCount < 0)
			{	
				continue;
			}
			if (playerWinCount >= requiredWinCount)
			{
				
				//如果是首个进入win的则直接写入 否则对比 获取解锁win最小的
				if (resultJson == null)
				{
					resultJson = json[i].AsObject;
				}
				else
				{
					int preWin = resultJson[CONFIG_KEY_WIN_COUNT].AsInt;
					int currentWin = json[i][CONFIG_KEY_WIN_COUNT].AsInt;
					if (currentWin < preWin)
					{
						resultJson = json[i].AsObject;
					}				  
				}
			}
		}
		return resultJson;
	}
}

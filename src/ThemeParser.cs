/*
 * Decodes theme ID strings by position: the first digit is the bundle type, the next two the
 * ThemeConfigType value, and the rest the source ID. GetBean combines these parts with local
 * config values. IDMap translates IDs saved by older prefs into the current form.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class ThemeParser {
	//本地资源
	public const int BUNDLE_TYPE_LOCAL = 1;
	//云端资源
	public const int BUNDLE_TYPE_NET = 2;

	/// <summary>
	/// Filled once by the static constructor and read by GameTheme's migration and ParaseOldTheme.
	/// </summary>
	public static Dictionary<int, int> IDMap;
	static ThemeParser()
	{
		Dictionary<int,int> map = new Dictionary<int, int>();
		map.Add(10001,1010001);
		map.Add(10002,1010002);
		map.Add(10003,1010003);
		map.Add(10004,1010004);
		map.Add(10005,1010005);
		map.Add(10006,1010006);
		map.Add(10007,1010007);
		map.Add(10008,1010008);
		map.Add(10009,1010009);
		map.Add(10010,1010010);
		map.Add(10011,1010011);
		map.Add(10012,1010012);
		map.Add(10013,1010013);
		map.Add(10014,1010014);
		map.Add(10015,1010015);
		map.Add(10016,1010016);
		map.Add(10017,1010017);
		map.Add(10018,1010018);
		map.Add(10019,1010019);
		map.Add(10020,1010020);
		map.Add(10021,1010021);
		map.Add(10022,1010022);
		map.Add(10023,1010023);
		
		map.Add(90000,1000000);
		map.Add(90001,1000001);
		map.Add(90002,1000002);
		map.Add(90009,1000003);
		map.Add(90010,1000004);
		map.Add(90012,1000005);
		map.Add(90014,1000006);
		map.Add(90016,1000007);
		map.Add(90018,1000008);
		map.Add(90020,1000009);
		map.Add(90022,1000010);
		map.Add(90024,1000011);
		IDMap = map;
	}
	/// <summary>
	/// 获取类型
	/// </summary>
	/// <returns>The config type.</returns>
	/// <param name="id">Identifier.</param>
	public static ThemeConfigType GetConfigType(string id)
	{
		// IDs shorter than three characters make Substring throw, and non-digit characters make
		// int.Parse throw.
		int type =int.Parse( id.Substring(1,2));
		return (ThemeConfigType)type;
	}
	/// <summary>
	/// 获取类型,转为int（Enum） value
	/// </summary>
	/// <returns>The config type int.</returns>
	/// <param name="id">Identifier.</param>
	public static int GetConfigTypeInt(string id)
	{
		return int.Parse( id.Substring(1,2));
	}

	/// <summary>
	/// 获取来源类型
	/// </summary>
	/// <returns>The bundle type.</returns>
	/// <param name="id">Identifier.</param>
	public static int GetBundleType(string id)
	{
		return int.Parse( id.Substring(0,1));
	}

	/// <summary>
	/// 获取资源ID
	/// </summary>
	/// <returns>The source identifier.</returns>
	/// <param name="id">Identifier.</param>
	public static int GetSourceId(string id)
	{
		// Example: "2031234" gives bundle type 2, config type 3 and source ID 1234; leading zeros
		// in the tail are dropped by the parse.
		return int.Parse( id.Substring(3,id.Length - 3));
	}

	/// <summary>
	/// 通过解析id获取Bean
	/// </summary>
	/// <returns>The bean.</returns>
	/// <param name="id">Identifier.</param>
	public static ThemeBean GetBean(string id)
	{
		ThemeBean result = new ThemeBean();
		result.bundleType = GetBundleType (id);
		result.type = GetConfigType(id);
		result.sourceId = GetSourceId(id);
		// int.TryParse leaves 0 on failure, and the same holds for each local config field below.
		int.TryParse (id, out result.id);
		//如果是本地主题 从本地配置文件读取
		if(result.bundleType == BUNDLE_TYPE_LOCAL)
		{
			JSONClass configJson = ThemeLocalConfigReader.GetItemConfig(id);
			int.TryParse((string)configJson[ThemeLocalConfigReader.CONFIG_KEY_PRICE], out result.price);
			int.TryParse((string)configJson[ThemeLocalConfigReader.CONFIG_KEY_WIN_COUNT], out result.winCount);
			int.TryParse((string)configJson[ThemeLocalConfigReader.CONFIG_KEY_TAB], out result.tab);
			int.TryParse((string)configJson[ThemeLocalConfigReader.CONFIG_KEY_WEIGHT], out result.weight);
		}

		return result;
	}

	public static string ParaseOldTheme(int id)
	{
		int newId = -1;
		// An unmapped ID resets newId to 0, so the result is "0" rather than "-1".
		ThemeParser.IDMap.TryGetValue(id, out newId);
		return newId + "";
	}
}

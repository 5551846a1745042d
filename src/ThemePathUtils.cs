/*
 * Builds the two paths a theme child needs. One is the file path of a theme's AssetBundle, from
 * the ID's bundle type, config type and source ID. The other is the asset name inside that bundle,
 * from the full ID and the child type. It also maps a few child types to fallback sprites under
 * Resources used for the common theme.
 */
using UnityEngine;
using System.IO;

public class ThemePathUtils {

	private const string PATH_COMMON_THEME_STATUS_BAR_BG="Sprites/CommonTheme/status_bg";
	private const string PATH_COMMON_THEME_NAVI_BAR_BG="Sprites/CommonTheme/navigation_bg";
	private const string PATH_COMMON_THEME_FOUNDATION="Sprites/CommonTheme/foundation";
	private const string PATH_COMMON_THEME_DECK_BANNED="Sprites/CommonTheme/deck_banned";
	private const string PATH_COMMON_THEME_RECYCLE="Sprites/CommonTheme/deck_recycle";

	private static string GetDataPath(int bundleType)
	{
		// Local bundles are addressed inside Application.dataPath with a "!assets/" suffix;
		// network bundles under persistentDataPath.
		if(bundleType == ThemeParser.BUNDLE_TYPE_LOCAL)
		{
			return Application.dataPath 
				+"!assets/";
		}
		else
		{
			return Application.persistentDataPath;
		}
	}
	/// <summary>
	/// Gets the parent.
	/// </summary>
	/// <returns>The parent.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetParentPath(string id)
	{
	
		return Path.Combine(GetDataPath(ThemeParser.GetBundleType(id)),ThemeParser.GetConfigTypeInt(id)+"");
	}

	/// <summary>
	/// 目标路径 用以资源包加载 
	/// </summary>
	/// <returns>The asset bundle path.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetBundlePath(string id)
	{

		// Example: "2031234" gives <persistentDataPath>/3/1234, and the default "1000000" gives
		// <dataPath>!assets/0/0.
		return Path.Combine(GetParentPath(id),ThemeParser.GetSourceId(id)+"");
	}

	
	/// <summary>
	/// 获取资源包路径 
	/// </summary>
	/// <returns>The asset bundle path.</returns>
	/// <param name="id">主题ID.</param>
	public static string GetAssetParentPath(string id)
	{
		// Asset names inside a bundle use the full theme ID, not the source ID.
		return "Assets/Theme/"+id+"/";
	}

	private static string GetSourceDir(ThemeConfigType sourceType)
	{
		// Gives the enum's numeric value as text, the same folder form GetParentPath builds from
		// the ID.
		return (int)sourceType+"";
	}

	public static string GetCommonThemeResPath(ThemeChildType childType)
	{
		string result = null;
		switch(childType)
		{
		case ThemeChildType.NavigationBarBg:
			result = PATH_COMMON_THEME_NAVI_BAR_BG;
			break;
		case ThemeChildType.Foundation:
			result = PATH_COMMON_THEME_FOUNDATION;
			break;
		case ThemeChildType.DeckBaseBanned:
			result = PATH_COMMON_THEME_DECK_BANNED;
			break;
		case ThemeChildType.DeckBaseRecycle:
			result = PATH_COMMON_THEME_RECYCLE;
			break;
		case ThemeChildType.StatusBarBg:
			result = PATH_COMMON_THEME_STATUS_BAR_BG;
			break;
		default:
			// Other child types return an empty string, which SpriteChild treats as having no
			// fallback.
			result = string.Empty;
			break;
		}
		return result;
	}

	public static string GetBundleAssetPath(string id,ThemeChildType childType)
	{
		
		string parentPath = GetAssetParentPath(id);
		string filePath = string.Empty;
		switch(childType)
		{
		case ThemeChildType.Backdrop:
			filePath = ThemeConstants.PATH_BUNDLE_INNER_BACKDROP;
			break;
		case ThemeChildType.CardBack:
			filePath = "CardBack/cardback.png";
			break;
		case ThemeChildType.CardFace:
			// CardFace and Font resolve to folders ending in a slash; callers append file names,
			// as ThemeFont does with its font name.
			filePath = "CardFace/";
			break;
		case ThemeChildType.StatusBarBg:
			filePath = "StatusBar/Background/bg.png";
			break;
		case ThemeChildType.NavigationBarGame:
			filePath = "Navigation/Button/game.png";
			break;
		case ThemeChildType.NavigationBarHints:
			filePath = "Navigation/Button/hint.png";
			break;
		case ThemeChildType.NavigationBarTheme:
			filePath = "Navigation/Button/theme.png";
			break;
		case ThemeChildType.NavigationBarUndo:
			filePath = "Navigation/Button/undo.png";
			break;
		case ThemeChildType.NavigationBarBg:
			filePath = "Navigation/Background/bg.png";
			break;
		case ThemeChildType.AutoCollectButton:
			filePath = "AutoCollect/autocollect.png";
			break;
		case ThemeChildType.DeckBaseBanned:
			filePath = "other/deck_banned.png";
			break;
		case ThemeChildType.DeckBaseRecycle:
			filePath = "other/deck_recycle.png";
			break;
		case ThemeChildType.Foundation:
			filePath = "other/foundation.png";
			break;
		case ThemeChildType.TableauBase:
			filePath = "other/tableau.png";
			break;
		case ThemeChildType.Font:
			filePath = "Font/";
			break;
		case ThemeChildType.FontConfig:
			filePath = "Font/config.json";
			break;
		}

		// An unlisted child type leaves filePath empty, so the result is just Assets/Theme/<id>/.
		return Path.Combine(parentPath,filePath);
	}
}

/*
 * Shared constants for theme handling: the default theme ID, the Prefs key, a store prefix, key
 * names for a theme list JSON, and backdrop paths inside a theme bundle.
 */
using UnityEngine;

public class ThemeConstants {
	/// <summary>
	/// Split by ThemeParser, "1000000" gives bundle type 1 (local), config type 0 and source ID 0;
	/// GameTheme stores it as that string.
	/// </summary>
	public const int THEME_ID_DEFAULT=1000000;
	
	/// <summary>
	/// Same value as GameTheme's private KEY_THEME_CONFIG.
	/// </summary>
	public const string THEME_PREFS_JSON_KEY="GT";
	
	public const string ITEM_STORE_PREFIX="com.solitaire.";

	public const string RESULT_JSON_KEY_HOT="list_hot";
	public const string RESULT_JSON_KEY_NEW="list_new";
	public const string RESULT_JSON_KEY_ALL="list_all";
	public const string RESULT_JSON_KEY_VERSION="version";
	public const string RESULT_JSON_KEY_VERSION_INNER="updateversion";
	
	public const string RESULT_JSON_KEY_CONTENTS="contents";
	public const string RESULT_JSON_KEY_CONTENTS_INFO="contentInfo";
	public const string RESULT_JSON_KEY_INNER_NAME="name";
	public const string REUSLT_JSON_KEY_INNER_ID="pkgname";
	public const string RESULT_JSON_KEY_INNER_THUMB="preview";
	public const string REUSLT_JSON_KEY_INNER_URL="downurl";
	public const string RESULT_JSON_KEY_INNER_VER_NAME = "versionname";
	public const string RESULT_JSON_KEY_INNER_VER_CODE = "versioncode";
	public const string RESULT_JSON_KEY_INNER_PRICE = "price";
	public const string RESULT_JSON_KEY_INNER_PAY_TYPE = "paytype";
	public const string PATH_BUNDLE_INNER_BACKDROP="Backdrop/desk.jpg";
	public const string PATH_BUNDLE_INNER_BACKDROP_THUMB="Backdrop/Thumb/desk.png";
}

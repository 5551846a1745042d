/*
 * Keeps the player's selected theme IDs (backdrop, card face, card back, main theme, plus the last
 * chosen card face and back) in one JSON object stored through Prefs, and tells observers which
 * type changed. A lazily created singleton loads or migrates that JSON in its constructor.
 * ChangeConfig then rewrites entries, saves them and notifies observers. BaseChild components
 * register on Awake and apply the current theme on Start, again whenever a MainTheme or
 * matching-type change arrives. They load their asset from the AssetBundle that ThemePathUtils
 * derives from the applied ID, while SpriteChild takes a few bar and foundation sprites from
 * Resources while the backdrop differs from the main theme.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

/// <summary>
/// 主题管理器，包括壁纸、牌面、牌桌、牌背等皮肤管理
/// <para>子对象应继承自GameTheme.BaseChild</para> <br />
/// <para>子对象可以获取资源路径方便直接使用AssetBundle.LoadAsset加载</para>  
/// <para>包含图片的子对象实现SpriteChild接口</para> 
/// </summary>
public class GameTheme : Observable{

	private const string TAG="[GameTheme]";
	
	//实例
	private static GameTheme sInstance;

	//主题配置key
	private const string KEY_THEME_CONFIG="GT";
	private const string KEY_LAST_SELECTED_CARDFACE = "last_selected_cardface";
	private const string KEY_LAST_SELECTED_CARDBACK = "last_selected_cardback";

	//默认主题ID
	public const int DEFAULT_THEME_ID=ThemeConstants.THEME_ID_DEFAULT;

	//配置 约定Type:ID
	JSONClass mConfig;

	bool isCommonTheme;
	/// <summary>
	/// 构造函数 初始化取值
	/// </summary>
	private GameTheme()
	{

		//读取配置列表 类型:id  
		mConfig = Prefs.Instance.GetJson(KEY_THEME_CONFIG); 
		
		//没有获取到配置 读取老版主题
		if(mConfig.Count == 0)
		{
			//读取老版主题
			bool containsKeyBg = Prefs.Instance.ContainsKey("selected_background"); //是否选择background
			// With no saved config, the older per-key prefs are migrated: the background choice
			// wins over the card face choice, and the old ID is translated through
			// ThemeParser.IDMap.
			int themeId = -1;
			if(containsKeyBg)//设置了壁纸
			{
				themeId = Prefs.Instance.GetInt("selected_background");//解析wallpaperid
			}
			else//牌面
			{
				themeId = Prefs.Instance.GetInt("selected_theme");//解析cardface_id
			}
			// TryGetValue writes 0 into themeId when the old ID is not in the map, so an absent or
			// unknown old ID falls through to the default backdrop below.
			ThemeParser.IDMap.TryGetValue(themeId, out themeId);
			
			//当前选中主题ID为壁纸id 主题色统一
			if(themeId > 0)
			{
				mConfig[ThemeConfigType.Backdrop.ToString()] = themeId+"";
			}
			else
			{
				mConfig[ThemeConfigType.Backdrop.ToString()] = DEFAULT_THEME_ID+"";
			}
			// Only the backdrop carries over; card face, back and main theme restart at the
			// default, and the default theme is recorded as owned with a count of 1.
			mConfig[ThemeConfigType.CardFace.ToString()] = DEFAULT_THEME_ID+"";
			mConfig[ThemeConfigType.CardBack.ToString()] = DEFAULT_THEME_ID+"";
			mConfig[ThemeConfigType.MainTheme.ToString()] = DEFAULT_THEME_ID+"";
			
			//写入文件
			Prefs.Instance.SetJson(KEY_THEME_CONFIG,mConfig);
			Prefs.Instance.Save();

			OwnedItems.GetInstance().SetOwnedCount(DEFAULT_THEME_ID, 1);
			OwnedItems.GetInstance().OutputToPrefs();
		}
		// A config with fewer than six entries lacks the last-selected keys (a freshly migrated
		// one has four), so both are seeded with the default, overwriting whatever those keys
		// held.
		if(mConfig.Count < 6)
		{
			mConfig[KEY_LAST_SELECTED_CARDBACK] = DEFAULT_THEME_ID+"";
			mConfig[KEY_LAST_SELECTED_CARDFACE] = DEFAULT_THEME_ID+"";
			
			//写入文件
			Prefs.Instance.SetJson(KEY_THEME_CONFIG,mConfig);
			Prefs.Instance.Save();
		}
		// The common theme is in use when the backdrop differs from the main theme; after a
		// migration that mapped a non-default wallpaper ID, this is true.
		isCommonTheme = !String.Equals(mConfig[ThemeConfigType.Backdrop.ToString()] , mConfig[ThemeConfigType.MainTheme.ToString()]);
	}
	
	
	/// <summary>
	/// Created on first access, so the constructor's Prefs reads and any migration happen at that
	/// moment.
	/// </summary>
	public static GameTheme  instance
	{
		get {
			if (sInstance == null)
				sInstance=new GameTheme ();
			return sInstance;
		}
	}
	
	/// <summary>
	/// 改变配置.
	/// </summary>
	/// <param name="type">Type of the Config Type</param>
	/// <param name="value">Value of config</param>
	public void ChangeConfig(ThemeConfigType type,string value)
	{
		// Set before the switch on purpose. A default Backdrop recurses as MainTheme, and that
		// call resets this flag to false. A card back or face keeps it as it was.
		isCommonTheme = type == ThemeConfigType.Backdrop || (type != ThemeConfigType.MainTheme && isCommonTheme);
		switch(type)
		{
		case ThemeConfigType.Backdrop:
			// A backdrop equal to the default is treated as choosing the default main theme
			// outright.
			if(String.Equals((DEFAULT_THEME_ID + ""), value))
			{
				ChangeConfig(ThemeConfigType.MainTheme, DEFAULT_THEME_ID + "");
				return;
			}
			// A custom backdrop resets the main theme to the default and restores the card back
			// and face last picked individually.
			mConfig[ThemeConfigType.Backdrop.ToString()] = value;
			mConfig[ThemeConfigType.MainTheme.ToString()] = DEFAULT_THEME_ID+"";
			string lastCardface = mConfig[KEY_LAST_SELECTED_CARDFACE];
			string lastCardback = mConfig[KEY_LAST_SELECTED_CARDBACK];
			if(!string.IsNullOrEmpty(lastCardback))
			{
				mConfig[ThemeConfigType.CardBack.ToString()] = lastCardback;
			}
			if(!string.IsNullOrEmpty(lastCardface))
			{
				mConfig[ThemeConfigType.CardFace.ToString()] = lastCardface;
			}
			// Observers are told MainTheme so every BaseChild reapplies, since the card back and
			// face may have changed as well.
			type = ThemeConfigType.MainTheme;
			break;
		case ThemeConfigType.CardBack:
			mConfig[ThemeConfigType.CardBack.ToString()] = value;
			mConfig[KEY_LAST_SELECTED_CARDBACK] = value;
			break;
		case ThemeConfigType.CardFace:
			mConfig[ThemeConfigType.CardFace.ToString()] = value;
			mConfig[KEY_LAST_SELECTED_CARDFACE] = value;
			break;
		// A main theme overrides all four entries but leaves the last-selected keys alone, so a
		// later custom backdrop restores earlier card choices. Example: face A chosen, then main
		// theme B, then backdrop C gives face A again.
		case ThemeConfigType.MainTheme:
			mConfig[ThemeConfigType.Backdrop.ToString()] = value;
			mConfig[ThemeConfigType.CardBack.ToString()] = value;
			mConfig[ThemeConfigType.CardFace.ToString()] = value;
			mConfig[ThemeConfigType.MainTheme.ToString()] = value;
			break;
		default:
			mConfig[type.ToString()] = value;
			break;
		}

			//写入文件
			Prefs.Instance.SetJson(KEY_THEME_CONFIG,mConfig);
			Prefs.Instance.Save();

		// Sent with the possibly rewritten type; BaseChild.OnUpdate filters on it.
		NotifyObservers(type);
	}

	/// <summary>
	/// 获取当前应用的主题ID
	/// </summary>
	public string GetAppliedID(ThemeConfigType type)
	{
		return mConfig[type.ToString()];
	}

	public int GetAppliedIDint(ThemeConfigType type)
	{
		return mConfig[type.ToString()].AsInt;
	}

	public bool IsUseCommonTheme()
	{
		return isCommonTheme;
	}

	/// <summary>
	/// Lets Awake and Start also run in the editor, where GetCurrentSourceId falls back to the
	/// default theme.
	/// </summary>
	[ExecuteInEditMode]
	public abstract class BaseChild : MonoBehaviour,Observer
	{
		public abstract ThemeConfigType Type{get;}

		protected BaseChild()
		{

		}
		
		public virtual void Awake()
		{
			GameTheme.instance.AddObserver(this);
		}
		public virtual void Start()
		{
			ApplyConfig();
		}
		
		/// <summary>
		/// Unity calls OnDestroy, so a destroyed child stops observing the theme.
		/// </summary>
		public virtual void OnDestroy()
		{
			// Observers are held by the singleton, so this undoes the registration made in Awake.
			GameTheme.instance.DeleteObserver(this);
		}

		protected abstract void ApplyConfig();

		public void OnUpdate(Observable o, object arg)
		{
			if(o is GameTheme)
			{
				// A MainTheme change reaches every child; any other change reaches only children
				// whose Type matches.
				ThemeConfigType changeType = (ThemeConfigType)arg;
				if(changeType == ThemeConfigType.MainTheme || changeType == Type)
				{	
					ApplyConfig();
				}
			}
		}
		
		private string GetCurrentSourceId()
		{
			// Outside play mode the saved config is not read and the default theme's bundle is
			// used.
			if(Application.isPlaying)
			{
				return GameTheme.instance.GetAppliedID(Type);
			}
			else//编辑器 加载默认
			{
				return ""+DEFAULT_THEME_ID;
			}
		}
		
		private AssetBundle GetAssetBundle(out string path)
		{
			path = ThemePathUtils.GetBundlePath(GetCurrentSourceId());
			AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(path);
			return bundle;
		}
		
		protected virtual string GetAssetPath(ThemeChildType childType)
		{
			return ThemePathUtils.GetBundleAssetPath(GetCurrentSourceId(),childType);
		}
		
		protected T GetAsset<T>(ThemeChildType childType) where T:UnityEngine.Object{
			string path;
			// The bundle is resolved again from the current ID on each call; in the editor it is
			// unloaded right after the asset is read, while in play mode it is not unloaded here.
			AssetBundle bundle = GetAssetBundle(out path);
			T objectToApply = bundle.LoadAsset<T>(GetAssetPath(childType));
			//编辑器模式 此时并没有为配合Start的触发,没有加载到图  统一加载默认值 会在ExcuteInEditMode时自动加载此时的值 重复加载但是成功
			if(!Application.isPlaying)
			{
				AssetBundleUtils.Unload(path, false);
			}
			return objectToApply;
		}
	}
	
	public abstract class SpriteChild : BaseChild
	{
		private const string TAG="[SpriteChild]";
		public ThemeChildType childType;
		protected SpriteChild():base(){
			
		}
		protected override void ApplyConfig()
		{
			// While the common theme is active, status bar, navigation bar and foundation sprites
			// come from Resources instead of the theme bundle; an empty resource path leaves the
			// sprite unchanged.
			if(GameTheme.instance.IsUseCommonTheme() 
				&& (childType == ThemeChildType.NavigationBarBg 
				|| childType == ThemeChildType.StatusBarBg 
				|| childType == ThemeChildType.Foundation))
			{
				string commonThemeResPath = ThemePathUtils.GetCommonThemeResPath(childType);
				if(!string.IsNullOrEmpty(commonThemeResPath))
				{
					Sprite sprite = Resources.Load<Sprite>(commonThemeResPath);
					OnSpriteUpdate(sprite);
				}
			}
			else
			{
				Sprite sprite = GetAsset<Sprite>(childType);
				OnSpriteUpdate(sprite);
			}
		}
		public abstract void OnSpriteUpdate(Sprite sprite);
		
	}
}

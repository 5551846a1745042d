/*
 * Bridges the game to its Android activity through JNI. It probes once whether the activity is a
 * host and caches that answer, which then gates statistics uploads, host messages, the storage
 * lookup and the signing check. Each call fetches the current activity from UnityPlayer afresh and
 * calls named Java methods with boxed arguments, so argument order and types must match the Java
 * signatures. UAC tracking, BuildConfig reads and the A/B test read skip the host check.
 * VerifyHostSignature compares a string derived from the package signature with sSign and quits
 * the app when nothing matches.
 */
using UnityEngine;

public class AppUtils
{
	/// 
	///            	顶级应用管理工具类
	///				主要做的工作有：
	///				1.读取版本号
	///				2.发送UAC统计事件
	///				3.调用安卓原生代码
	///				4.发送101/103统计
	///             5.检测网络连接状态
	///             6.存储管理
	///             7.客户端版本签名校验
	///
	///

	/// <summary>
	/// 是否有安卓宿主
	/// </summary>
	private static int sAndroidHost = 0;
	/// <summary>
	/// Accepted values for the string computed in VerifyHostSignature; matching any entry lets the
	/// app keep running.
	/// </summary>
	private static string[] sSign = { "SIGNATURE_HASH_PLACEHOLDER" };
	/// <summary>
	/// Caches a tri-state in sAndroidHost: 0 means not yet probed, 1 means a host is present, and
	/// -1 means none. The probe calls isHost on the current activity, and any exception marks the
	/// host absent. The answer holds for the whole process, so the probe runs only once.
	/// </summary>
	private static bool HasAndroidHost()
	{
		if (sAndroidHost == 0) 
		{
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

			try
			{
				activity.Call("isHost");
				sAndroidHost = 1;
			}
			catch (System.Exception) 
			{
				sAndroidHost = -1;
				Debug.Log ( "HasAndroidHost: -1");

			}
		}

		return sAndroidHost > 0;
	}

	#region 签名校验客户端的版本合法性

	/// <summary>
	/// Returns early without a host. Otherwise it reads the first signature of this package, turns
	/// it into bytes, and passes them through the activity's dt, bths and sds methods. It quits the
	/// application unless the resulting string equals an entry of sSign.
	/// </summary>
	public static void VerifyHostSignature()
	{
		if(!HasAndroidHost())
		{
			return;
		}

		string sign = string.Empty;

		try{
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
			string packageName = activity.Call<string>("getPackageName");
			// 0x40 is the PackageManager flag that makes getPackageInfo fill the signatures field
			// read next.
			int flags = 0x40;
			AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo",packageName,flags);
			AndroidJavaObject signatures = packageInfo.Get<AndroidJavaObject>("signatures");
			// A raw JNI pointer of zero means the signatures array is null, so conversion is
			// skipped.
			if (signatures.GetRawObject().ToInt32() != 0)
			{
				AndroidJavaObject[] signature =  AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]> (signatures.GetRawObject ());
				if (signature.Length > 0) 
				{
					// Only the first signature in the array is used.
					AndroidJavaObject signByte = signature[0].Call<AndroidJavaObject>("toByteArray");

					signByte = activity.Call<AndroidJavaObject>("dt",signByte,"SHA");
					string hash = activity.Call<string>("bths",signByte);
					sign = activity.Call<string>("sds",hash); 
				}
			}

		}catch (System.Exception)
		{

		}

		// Any exception above is swallowed, so sign keeps its initial value. hasSign stays true
		// unless some entry of sSign equals sign, and true leads to Application.Quit.
		bool hasSign = true;

		foreach(string s in sSign)
		{
			if(s.Equals(sign))
			{
				hasSign = false;
			}
		}

		if( hasSign )
		{
			Application.Quit();
		}
	}

	#endregion

	#region 抽取统计代码--UAC埋点统计

	public static void Upload101(string operationCode, string statisticsObject, string entrance, int tabId, bool success)
	{
		// Converts tabId to its decimal string, so 3 becomes "3", and forwards it to the string
		// overload.
		string tabStr = tabId + string.Empty;
		Upload101(operationCode, statisticsObject, entrance, tabStr, success);
	}

	public static void Upload101(string operationCode, string statisticsObject, string entrance, string tabId, bool success)
	{

		if(!HasAndroidHost())
		{
			return;
		}
		// Gets the StatisticsUploader instance for the activity and calls upload101Statistics with
		// five arguments in this order, the last a boolean.
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass uploaderClass = new AndroidJavaClass("com.tellera.card.statistics.StatisticsUploader");
		AndroidJavaObject uploader = uploaderClass.CallStatic<AndroidJavaObject>("getInstance", new object[] { activity });
		uploader.Call("upload101Statistics", new object[] {operationCode, statisticsObject, entrance, tabId, success});
	}

	public static void Upload101WithEntrance(string operationCode, string statisticsObject, string entrance)
	{
		
		// Sends tab "0" through the int overload and reports success.
		Upload101(operationCode, statisticsObject, entrance, 0, true);
	}

	public static void Upload101WithTab(string operationCode, string statisticsObject, int tabId)
	{
		
		// Sends an empty entrance and reports success.
		Upload101(operationCode, statisticsObject, string.Empty, tabId, true);
	}

	public static void Upload103WithTab(string operationCode, string statisticsObject, int tabId)
	{
		if(!HasAndroidHost())
		{
			return;
		}

		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass uploaderClass = new AndroidJavaClass("com.tellera.card.statistics.StatisticsUploader");
		AndroidJavaObject uploader = uploaderClass.CallStatic<AndroidJavaObject>("getInstance", new object[] { activity });
		// Only three arguments go to upload103Statistics here; Upload103 below adds entrance as a
		// fourth.
		uploader.Call("upload103Statistics", new object[] {operationCode, statisticsObject, tabId});
	}
	public static void Upload103(string operationCode, string statisticsObject, string entrance, int tabId)
	{
		if(!HasAndroidHost())
		{
			return;
		}

		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass uploaderClass = new AndroidJavaClass("com.tellera.card.statistics.StatisticsUploader");
		AndroidJavaObject uploader = uploaderClass.CallStatic<AndroidJavaObject>("getInstance", new object[] { activity });
		// Entrance is sent last, after tabId, although it is the third parameter of this method.
		uploader.Call("upload103Statistics", new object[] {operationCode, statisticsObject, tabId, entrance});
	}

	#endregion

	public static void PlayVideo(string fileName)
	{
	}

	#region 播放器发送相应的消息
	/// <summary>
	/// 发送处理消息
	/// </summary>
	/// <param name="what">What.</param>
	/// <param name="arg1">Arg1.</param>
	/// <param name="arg2">Arg2.</param>
	public static void SendHostMessage(int what, int arg1, int arg2)
	{
		if(!HasAndroidHost())
		{
			return;
		}
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Without a host this call is skipped silently; otherwise the three ints go to the
		// activity's sendMessage.
		activity.Call("sendMessage", new object[] { what, arg1, arg2 });
	}

	/// <summary>
	/// 发送处理消息
	/// </summary>
	/// <param name="what">What.</param>
	/// <param name="arg1">Arg1.</param>
	/// <param name="arg2">Arg2.</param>
	/// <param name="extra">Extra.</param>
	public static void SendHostMessage(int what, int arg1, int arg2, string extra)
	{
		if(!HasAndroidHost())
		{
			return;
		}
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// Same Java method name with the string as a fourth argument, so the activity needs a
		// matching overload.
		activity.Call("sendMessage", new object[] { what, arg1, arg2, extra });
	}

	/// <summary>
	/// 发送一个延迟处理消息
	/// </summary>
	/// <param name="what">What.</param>
	/// <param name="arg1">Arg1.</param>
	/// <param name="arg2">Arg2.</param>
	/// <param name="delay">延时多少毫秒</param>
	public static void PostHostMessage(int what, int arg1, int arg2, long delay)
	{
		if(!HasAndroidHost())
		{
			return;
		}
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// delay is passed as a long to the activity's PostHostMessage, in milliseconds.
		activity.Call("PostHostMessage", new object[] { what, arg1, arg2, delay });
	}

	/// <summary>
	/// 发送一个延迟处理消息
	/// </summary>
	/// <param name="what">What.</param>
	/// <param name="arg1">Arg1.</param>
	/// <param name="arg2">Arg2.</param>
	/// <param name="extra">Extra.</param>
	/// <param name="delay">延时多少毫秒</param>
	public static void PostHostMessage(int what, int arg1, int arg2, string extra, long delay)
	{
		if(!HasAndroidHost())
		{
			return;
		}
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// This overload calls the activity's PostMessage, while the four-argument overload calls
		// PostHostMessage.
		activity.Call("PostMessage", new object[] { what, arg1, arg2, extra, delay });
	}

	#endregion


	/// <summary>
	/// 检查网络连接是否连通
	/// </summary>
	/// <returns>如果网络连通返回true，否则返回false</returns>
	public static bool IsNetworkConnected()
	{
		//检查网络是否可用
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// 获取内置储存的路径
	/// </summary>
	/// <returns>内置存储的路径</returns>
	public static string GetInternalStorage()
	{
		if(!HasAndroidHost())
		{
			// Without a host the path is an empty string, so callers must check it before building
			// file paths.
			return string.Empty;
		}
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

		return activity.Call<string>("getInternalStorage");
	}

	#region UAC统计接口

	public static void UACTrackEvent(string eventName)
	{
		// Runs without the HasAndroidHost check and always calls UACTracker.trackEvent with the
		// activity first.
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass uac = new AndroidJavaClass("com.tellera.card.uac.UACTracker");
		uac.CallStatic("trackEvent", new object[] { activity, eventName });
	}

	public static void UACTrackEvent(string eventName, int count)
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass uac = new AndroidJavaClass("com.tellera.card.uac.UACTracker");
		// The count goes as a third argument after the event name.
		uac.CallStatic("trackEvent", new object[] { activity, eventName, count });
	}
	#endregion 

	#region AndroidJavaop读取常量信息

	public static int VERSION_CODE {
		get {
			// Read from BuildConfig on every access; nothing is cached.
			AndroidJavaClass buildConfigClass = new AndroidJavaClass("com.tellera.card.solitairefree.BuildConfig");
			return buildConfigClass.GetStatic<int> ("VERSION_CODE");
		}
	}

	public static string VERSION_NAME {
		get {
			// Also read fresh from BuildConfig on each access.
			AndroidJavaClass buildConfigClass = new AndroidJavaClass("com.tellera.card.solitairefree.BuildConfig");
			return buildConfigClass.GetStatic<string> ("VERSION_NAME");
		}
	}

	//安卓侧的读取AB配置的值
	public static int botBannerConfig{
		get{
			// Passes the current activity to AbtestSdk.getBotBannerConfig and returns its int.
			// There is no host check, and each read makes a new JNI call.
			AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaClass abtestClass = new AndroidJavaClass ("com.tellera.card.outside.AbtestSdk");
			return abtestClass.CallStatic<int> ("getBotBannerConfig", new object[] { activity });
		}
	}

	#endregion

}

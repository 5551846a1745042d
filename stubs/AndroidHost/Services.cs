// Stand-in for the Android host app: statistics and UAC tracking (one stdout line per event), the A/B test
// read, remote configs fetched from the stand-in server, and the game menu's native ad view.
using System;
using System.Threading.Tasks;
using AndroidHost;
using com.tellera.card.solitairefree;
using UnityEngine;

namespace com.tellera.card.statistics
{
    public class StatisticsUploader
    {
        private static readonly StatisticsUploader sInstance = new StatisticsUploader();

        public static StatisticsUploader getInstance(HostActivity activity)
        {
            return sInstance;
        }

        public void upload101Statistics(string operationCode, string statisticsObject, string entrance, string tabId, bool success)
        {
            Console.WriteLine("[stat] 101 " + operationCode + " object=" + statisticsObject + " entrance=" + entrance + " tab=" + tabId + " success=" + success);
        }

        public void upload103Statistics(string operationCode, string statisticsObject, int tabId)
        {
            Console.WriteLine("[stat] 103 " + operationCode + " object=" + statisticsObject + " tab=" + tabId);
        }

        public void upload103Statistics(string operationCode, string statisticsObject, int tabId, string entrance)
        {
            Console.WriteLine("[stat] 103 " + operationCode + " object=" + statisticsObject + " tab=" + tabId + " entrance=" + entrance);
        }
    }
}

namespace com.tellera.card.uac
{
    public class UACTracker
    {
        public static void trackEvent(HostActivity activity, string eventName)
        {
            Console.WriteLine("[uac] " + eventName);
        }

        public static void trackEvent(HostActivity activity, string eventName, int count)
        {
            Console.WriteLine("[uac] " + eventName + " count=" + count);
        }
    }
}

namespace com.tellera.card.outside
{
    public class AbtestSdk
    {
        /// Seconds between bottom banner reloads; no test runs, so 0 (no timed reload).
        public static int getBotBannerConfig(HostActivity activity)
        {
            return 0;
        }
    }
}

namespace com.tellera.card.remote_configs
{
    public class RemoteConfigManager
    {
        /// Fetches <server>/<name>.json in the background and hands "name,content" to RemoteConfigHelper;
        /// nothing comes back when the fetch fails, or when the app run that asked is gone (new data folder).
        public static void getConfiguration(HostActivity activity, string name)
        {
            string run = Application.persistentDataPath;
            Task.Run(() =>
            {
                string content = Host.Get(name + ".json");
                if (content != null && run == Application.persistentDataPath)
                {
                    EngineLoop.UnitySendMessage("RemoteConfigHelper", "OnConfigRetrieveSuccess", name + "," + content);
                }
            });
        }
    }
}

namespace com.mopub.nativeads
{
    /// The native ad the host loaded for a module (its class name picks the game menu's header).
    public class NativeAd
    {
    }
}

namespace com.unity_native_view
{
    /// Places the native ad over the rect the game reports.
    public class GameMenuAdNativeViewBridge
    {
        private readonly int mVmid;

        public GameMenuAdNativeViewBridge(HostActivity activity, int vmid, object adObject)
        {
            mVmid = vmid;
        }

        public void updateRect(int left, int right, int top, int bottom)
        {
            Console.WriteLine("[native-ad] " + mVmid + " rect left=" + left + " right=" + right + " top=" + top + " bottom=" + bottom);
        }

        public void setVisibleByUnity()
        {
            Console.WriteLine("[native-ad] " + mVmid + " visible");
        }

        public void setGoneByUnity()
        {
            Console.WriteLine("[native-ad] " + mVmid + " gone");
        }

        public void destroyByUnity()
        {
            Console.WriteLine("[native-ad] " + mVmid + " destroyed");
        }
    }
}

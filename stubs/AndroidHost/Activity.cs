// Stand-in for the Android host app: UnityPlayer.currentActivity, the activity that answers the game's host
// messages (ads loaded/shown, billing unpaid, version, rating), and java.io.File for getFilesDir.
using System;
using System.Threading.Tasks;
using AndroidHost;
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static com.tellera.card.solitairefree.HostActivity currentActivity = new com.tellera.card.solitairefree.HostActivity();
    }
}

namespace com.tellera.card.solitairefree
{
    public class HostActivity
    {
        /// AdManager's bottom banner module; it stays up after a show until hidden.
        private const int kBannerVmid = 5748;
        /// Banner height in pixels reported with its show (50 dp at xxhdpi).
        private const int kBannerHeight = 150;
        /// Points a coin pack costs when asked for with points (the player has none).
        private const int kPackPoints = 2500;

        private bool mBannerShown;

        /// Answers, so the game knows it runs inside the host.
        public bool isHost()
        {
            return true;
        }

        public void sendMessage(int what, int arg1, int arg2)
        {
            sendMessage(what, arg1, arg2, string.Empty);
        }

        public void sendMessage(int what, int arg1, int arg2, string extra)
        {
            switch (what)
            {
                case 4004: // purchase: never bought
                case 4006: // query: not bought
                    Host.Send(4005, arg1, 0, extra);
                    break;
                case 4010: // buy with points
                case 4014: // get free (points wall): not enough points
                    Host.Send(4015, 0, kPackPoints, arg1.ToString());
                    break;
                case 4102: // rating guide: done at once
                    EngineLoop.UnitySendMessage("DialogGameResult", "OnRatingResult", string.Empty);
                    break;
                case 4103:
                    Console.WriteLine("[toast] " + extra);
                    break;
                case 4300: // load an ad module
                    Host.Send(4310, arg1, 0, string.Empty);
                    break;
                case 4301: // show it; a full-screen ad closes at once and the next one loads
                    if (arg1 == kBannerVmid)
                    {
                        mBannerShown = true;
                        Host.Send(4311, arg1, kBannerHeight, string.Empty);
                    }
                    else
                    {
                        Host.Send(4311, arg1, 0, string.Empty);
                        Host.Send(4312, arg1, 0, string.Empty);
                        Host.Send(4310, arg1, 0, string.Empty);
                    }
                    break;
                case 4302: // hide: only the banner stays up to hide
                    if (arg1 == kBannerVmid && mBannerShown)
                    {
                        mBannerShown = false;
                        Host.Send(4312, arg1, 0, string.Empty);
                    }
                    break;
                case 4303: // rewarded video, arg1 = entrance: loaded, started, finished
                    Host.Send(4313, arg1, 0, string.Empty);
                    Host.Send(4314, arg1, 0, string.Empty);
                    Host.Send(4315, arg1, 0, string.Empty);
                    break;
                case 4400: // version request: 4402 with this version code and <server>/version.json
                    string info = Host.Get("version.json");
                    if (info != null)
                    {
                        Host.Send(4402, BuildConfig.VERSION_CODE, 0, info);
                    }
                    break;
                case 4403:
                    Console.WriteLine("[host] open " + extra);
                    break;
            }
        }

        /// Handles the message after delay milliseconds.
        public void PostHostMessage(int what, int arg1, int arg2, long delay)
        {
            PostMessage(what, arg1, arg2, string.Empty, delay);
        }

        public void PostMessage(int what, int arg1, int arg2, string extra, long delay)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delay)).ContinueWith(t => sendMessage(what, arg1, arg2, extra));
        }

        public string getInternalStorage()
        {
            return Application.persistentDataPath;
        }

        public java.io.File getFilesDir()
        {
            return new java.io.File(Application.persistentDataPath);
        }

        /// The ad loaded for a module: a native ad object.
        public object getAdObject(int vmid)
        {
            return new com.mopub.nativeads.NativeAd();
        }
    }

    public class BuildConfig
    {
        public const int VERSION_CODE = 100;
        public const string VERSION_NAME = "1.0.0";
    }
}

namespace java.io
{
    public class File
    {
        private readonly string mPath;

        public File(string path)
        {
            mPath = path;
        }

        public string getPath()
        {
            return mPath;
        }
    }
}

// Stand-in for the Android host app: the server setting, the reply channel to the game (UnitySendMessage)
// and Send, a stand-in extra the start calls to send the game any host message.
using System;
using System.Globalization;
using System.Net.Http;
using UnityEngine;

namespace AndroidHost
{
    public static class Host
    {
        private static readonly HttpClient sHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// The stand-in server, from the environment variable SOLITAIRE_SERVER; always ends with "/".
        public static string Server
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("SOLITAIRE_SERVER");
                return (string.IsNullOrEmpty(server) ? "http://127.0.0.1:8765/" : server).TrimEnd('/') + "/";
            }
        }

        /// Sends a host message to the object that handles its code (ads 43xx: AdManager, billing 40xx:
        /// IapManager, the rest: Game), delivered on the next frame. E.g. Send(4018, 3, 0, "") opens the
        /// token-coin prompt, Send(4319, 0, 0, "") asks for the resume interstitial.
        public static void Send(int what, int arg1, int arg2, string extra)
        {
            string target = what >= 4300 && what < 4400 ? "AdManager" : what < 4100 ? "IapManager" : "Game";
            EngineLoop.UnitySendMessage(target, "HandleMessage", Format(what, arg1, arg2, extra));
        }

        /// The text the game's Message.Obtain reads: "what,arg1,arg2,extra".
        public static string Format(int what, int arg1, int arg2, string extra)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", what, arg1, arg2, extra);
        }

        /// GET <server>/<path> as text; null when the server cannot be reached or answers an error.
        public static string Get(string path)
        {
            try
            {
                return sHttp.GetStringAsync(Server + path).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Console.WriteLine("[host] GET " + path + " failed: " + e.Message);
                return null;
            }
        }
    }
}

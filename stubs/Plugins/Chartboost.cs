// Stand-in for the ad SDK: no ad is ever cached, so every show fails with NoAdFound. Also the
// stand-in for its device-list web service: a small HTTP listener on 127.0.0.1 that keeps the
// lists it is sent and answers with the list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation GameScreen = new CBLocation("Game Screen");
        public override string ToString() => name;
    }

    public static class Chartboost
    {
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;

        /// <summary>
        /// Reports no interstitial for every location, even right after a show; the SDK answers
        /// true once an interstitial has been cached for that location.
        /// </summary>
        public static bool hasInterstitial(CBLocation location) => false;
        /// <summary>
        /// The failure event is raised synchronously inside this call, so its handlers run before
        /// showInterstitial returns; the SDK reports a failed load later, through its callbacks.
        /// </summary>
        public static void showInterstitial(CBLocation location) => didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);

        /// <summary>Host side: drops the handlers of an earlier run in the same process.</summary>
        public static void ClearHandlers()
        {
            didFailToLoadInterstitial = null; didDismissInterstitial = null; didCloseInterstitial = null; didClickInterstitial = null;
        }
    }

    public static class DeviceListService
    {
        public static readonly Dictionary<string, List<string>> Lists = new Dictionary<string, List<string>>();
        static HttpListener listener;
        public static string Url { get; private set; }

        /// <summary>Starts the service on a free port of 127.0.0.1 and returns the list address.</summary>
        public static string Start()
        {
            if (listener != null) return Url;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return Url = "http://127.0.0.1:" + port + "/devicelists/AndroidList";
        }

        static void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                    .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
                string name = form.TryGetValue("name", out var n) ? n : ctx.Request.Url.Segments.Last();
                string answer;
                lock (Lists)
                {
                    if (!Lists.TryGetValue(name, out var list)) Lists[name] = list = new List<string>();
                    if (ctx.Request.HttpMethod == "PUT" && form.TryGetValue("devices", out var d))
                        foreach (var id in d.Split(',')) if (!list.Contains(id)) list.Add(id);
                    answer = "{\"name\":\"" + name + "\",\"devices\":[" + string.Join(",", list.Select(x => "\"" + x + "\"")) + "]}";
                }
                var bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }
    }
}

// Stand-in for the Quarafen ad platform's servers: configuration, ad server, VAST tags, media files and tracking, all on one HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class AdServer
{
    static readonly byte[] MP4 = { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2', 0, 0, 0, 0, (byte)'m', (byte)'p', (byte)'4', (byte)'2', (byte)'i', (byte)'s', (byte)'o', (byte)'m' };
    static readonly byte[] BUNDLE = Encoding.ASCII.GetBytes("UnityFS\0" + "5.x.x\0" + "2017.2.0f3\0");

    readonly HttpListener listener;
    readonly List<string> requests = new List<string>();
    int adRequests;

    public string BaseUrl { get; private set; }

    public string[] Requests
    {
        get { lock (requests) return requests.ToArray(); }
    }

    AdServer(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        try
        {
            listener.Start();
        }
        catch (HttpListenerException)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
        }
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public static AdServer Start(int port)
    {
        return new AdServer(port);
    }

    public void Stop()
    {
        listener.Close();
    }

    public static void Main(string[] args)
    {
        AdServer server = Start(int.Parse(args[0]));
        Console.WriteLine("AdServer listening on " + server.BaseUrl + " (Enter to stop)");
        Console.ReadLine();
        server.Stop();
    }

    void Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            new Thread(() => Answer(context)) { IsBackground = true }.Start();
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        string line = request.HttpMethod + " " + path + (request.HttpMethod == "POST" ? " " + body : "");
        lock (requests) requests.Add(line);
        Console.WriteLine("[AdServer] " + line);

        string[] parts = path.Trim('/').Split('/');
        int status = 200;
        string type = "application/json";
        byte[] reply = new byte[0];
        if (path.Contains("gone"))
        {
            status = 404;
        }
        else if (request.HttpMethod == "GET" && parts.Length == 2 && parts[1].EndsWith(".json"))
        {
            if (parts[1].StartsWith("unknown")) status = 404;
            else reply = Text(Config(!parts[1].StartsWith("inactive")));
        }
        else if (request.HttpMethod == "POST" && path == "/ads")
        {
            Match id = Regex.Match(body, "\"([^\"]*)\"");
            reply = Text(AdUnit(id.Groups[1].Value, ref status));
        }
        else if (request.HttpMethod == "GET" && parts.Length == 3 && parts[0] == "vast" && parts[1] != "event")
        {
            type = "application/xml";
            string id = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(parts[2]));
            reply = Text(parts[1] == "wrapper" ? VastWrapper(id) : VastInline(id));
        }
        else if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "media")
        {
            type = "video/mp4";
            reply = MP4;
        }
        else if (request.HttpMethod == "GET" && parts.Length == 2 && parts[0] == "bundles")
        {
            type = "application/octet-stream";
            reply = BUNDLE;
        }
        else if (!(request.HttpMethod == "POST" && parts[0] == "track") && !(parts.Length > 2 && parts[0] == "vast"))
        {
            status = 404;
        }

        HttpListenerResponse response = context.Response;
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = reply.Length;
        response.OutputStream.Write(reply, 0, reply.Length);
        response.Close();
    }

    string Config(bool active)
    {
        return "{\"active\":" + (active ? "true" : "false") + ",\"tracking-server\":\"" + BaseUrl + "/track\",\"ad-server\":\"" + BaseUrl + "/ads\","
            + "\"request-timeout-ms\":10000,\"gaze-min-size\":75,\"gaze-min-dot-product\":0.9}";
    }

    string AdUnit(string id, ref int status)
    {
        int number = Interlocked.Increment(ref adRequests);
        string common = "{\"id\":" + Json(id) + ",\"requestId\":\"request-" + number + "\",\"adId\":" + Json("ad-" + id) + ",\"sandbox\":true,";
        string escaped = Uri.EscapeDataString(id);
        if (id.StartsWith("video2d-") || id.StartsWith("video3d-"))
        {
            return common + "\"type\":\"interstitial\",\"adType\":\"" + id.Substring(0, 7) + "\",\"vast\":false,\"url\":\"" + BaseUrl + "/media/" + escaped + "-" + number + ".mp4\","
                + "\"clickthroughUrl\":\"" + BaseUrl + "/landing/" + escaped + "\",\"duration\":\"00:00:15\"}";
        }
        if (id.StartsWith("vast-"))
        {
            return common + "\"type\":\"interstitial\",\"adType\":\"video2d\",\"vast\":true,\"url\":\"" + BaseUrl + "/vast/wrapper/" + escaped + "-" + number + ".xml\"}";
        }
        if (id.StartsWith("object3d-") || id.StartsWith("YOUR_PLACEMENT_ID"))
        {
            return common + "\"type\":\"object3d\",\"adType\":\"image3d\",\"vast\":false,\"url\":\"" + BaseUrl + "/bundles/" + escaped + "-" + number + ".unity3d\"}";
        }
        if (id.StartsWith("nofill-"))
        {
            return common + "\"message\":\"no fill\"}";
        }
        if (id.StartsWith("paused-"))
        {
            return common + "\"message\":\"placement paused, set to sandbox or live\"}";
        }
        status = 400;
        return "{\"message\":\"invalid placement id\",\"id\":" + Json(id) + "}";
    }

    string VastWrapper(string id)
    {
        string escaped = Uri.EscapeDataString(id);
        return "<VAST version=\"3.0\"><Ad id=\"" + Xml(id) + "\"><Wrapper><AdSystem>AdServer</AdSystem>"
            + "<VASTAdTagURI>" + BaseUrl + "/vast/inline/" + escaped + ".xml</VASTAdTagURI>"
            + "<Impression>" + BaseUrl + "/vast/event/wrapper-impression/" + escaped + "</Impression></Wrapper></Ad></VAST>";
    }

    string VastInline(string id)
    {
        string escaped = Uri.EscapeDataString(id);
        string events = BaseUrl + "/vast/event/";
        StringBuilder xml = new StringBuilder();
        xml.Append("<VAST version=\"3.0\"><Ad id=\"" + Xml(id) + "\"><InLine><AdSystem>AdServer</AdSystem><AdTitle>Sample VAST ad</AdTitle>");
        xml.Append("<Error>" + events + "error/" + escaped + "</Error><Impression>" + events + "impression/" + escaped + "</Impression>");
        xml.Append("<Creatives><Creative><Linear><Duration>00:00:15</Duration><TrackingEvents>");
        foreach (string name in new[] { "creativeView", "start", "firstQuartile", "midpoint", "thirdQuartile", "fourthQuartile", "complete" })
        {
            xml.Append("<Tracking event=\"" + name + "\">" + events + name + "/" + escaped + "</Tracking>");
        }
        xml.Append("</TrackingEvents><VideoClicks><ClickThrough>" + BaseUrl + "/landing/" + escaped + "</ClickThrough>");
        xml.Append("<ClickTracking>" + events + "click/" + escaped + "</ClickTracking></VideoClicks><MediaFiles>");
        xml.Append("<MediaFile delivery=\"progressive\" type=\"video/mp4\" bitrate=\"1200\" width=\"1280\" height=\"720\" scalable=\"true\">" + BaseUrl + "/media/" + escaped + ".mp4</MediaFile>");
        xml.Append("</MediaFiles></Linear></Creative></Creatives></InLine></Ad></VAST>");
        return xml.ToString();
    }

    static string Json(string value)
    {
        return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    static string Xml(string value)
    {
        return SecurityElement.Escape(value);
    }

    static byte[] Text(string value)
    {
        return Encoding.UTF8.GetBytes(value);
    }
}

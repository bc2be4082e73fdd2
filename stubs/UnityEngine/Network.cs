// Stand-in for Unity's WWW and AssetBundle: real HTTP through HttpWebRequest off the main thread, or a local file; a bundle holds one cube model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly string url;
        volatile bool done;
        volatile HttpWebRequest request;
        string failure;
        byte[] data = new byte[0];
        Dictionary<string, string> headers = new Dictionary<string, string>();
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again, whereas
        /// Unity keeps the bundle in its cache and reuses it while the version matches.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public Dictionary<string, string> responseHeaders { get { return headers; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null) return null;
                // The downloaded bytes are never read: any successful fetch yields a bundle named
                // after the file in the URL, whereas Unity builds the bundle from the downloaded
                // data.
                return bundle ?? (bundle = new AssetBundle(Path.GetFileNameWithoutExtension(url.Split('?')[0])));
            }
        }

        public void Dispose()
        {
            if (request != null) request.Abort();
        }

        void Fetch(byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                if (url.StartsWith("file://")) data = File.ReadAllBytes(new Uri(url).LocalPath);
                else if (!url.Contains("://")) data = File.ReadAllBytes(url);
                else Request(postData, requestHeaders);
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        void Request(byte[] postData, Dictionary<string, string> requestHeaders)
        {
            var web = (HttpWebRequest)WebRequest.Create(url);
            request = web;
            web.Method = postData == null ? "GET" : "POST";
            if (requestHeaders != null)
            {
                foreach (var header in requestHeaders)
                {
                    if (header.Key.Equals("Accept", StringComparison.OrdinalIgnoreCase)) web.Accept = header.Value;
                    else if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) web.ContentType = header.Value;
                    else web.Headers[header.Key] = header.Value;
                }
            }
            if (postData != null)
            {
                using (var body = web.GetRequestStream()) body.Write(postData, 0, postData.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            {
                var received = new Dictionary<string, string>();
                received["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription;
                foreach (string key in response.Headers) received[key.ToUpperInvariant()] = response.Headers[key];
                using (var body = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(body);
                    data = body.ToArray();
                }
                headers = received;
                int status = (int)response.StatusCode;
                if (status < 200 || status > 299) failure = status + " " + response.StatusDescription;
            }
        }
    }

    public class AssetBundle : Object
    {
        readonly GameObject asset;

        internal AssetBundle(string assetName)
        {
            name = assetName;
            asset = UnityHost.AsPrefab(new GameObject(assetName));
            asset.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            asset.AddComponent<MeshRenderer>();
        }

        public string[] GetAllAssetNames() { return new[] { "assets/" + asset.name.ToLowerInvariant() + ".prefab" }; }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            bool found = name.Equals(GetAllAssetNames()[0], StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(asset);
            // The request is already done when it is returned, whereas in Unity the load runs
            // asynchronously and may finish on a later frame.
            return new AssetBundleRequest(found ? asset : null);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) Destroy(asset);
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; private set; }
        internal AssetBundleRequest(Object asset) { this.asset = asset; isDone = true; }
    }
}

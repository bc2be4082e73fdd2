/*
 * Downloads an ad asset by URL into a file cache keyed by the URL's MD5 hash and reports the
 * cached file path. StartLoad checks the cache first and calls the complete callback at once on a
 * hit. On a miss it starts a thread running NetLoad, which begins an asynchronous WebClient
 * download and spins until the client is idle. The client's progress and completion events update
 * the public progress values, write the data to the cache, and then call the complete or error
 * callback.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;

namespace Quarafen.Internal
{
    public class BackgroundLoad
    {
        private Thread _loadThread;

        private string _videoUrl;
        private string _assetMd5;
        private string _extension;
        private Action<string> _completeCallback;
        private Action _errorCallback;
        private WebClient _client;


        /// <summary>
        /// Both byte counts are reset by StartLoad and then updated by the download's progress
        /// event.
        /// </summary>
        public long bytesReceived {
            get;
            private set;
        }

        public long totalBytesToReceive {
            get;
            private set;
        }

        public float loadProgress {
            get;
            private set;
        }

        public BackgroundLoad()
        {

            _client = new WebClient();
        }

        public void StartLoad(string videoUrl, Action<string> completeCallback, Action errorCallback)
        {
            _loadThread = new Thread(StartLoadThread);
            bytesReceived = 0;
            totalBytesToReceive = 0;

            _videoUrl = videoUrl;
            // The cache key is the MD5 hash of the URL, so the same URL maps to the same cache
            // entry.
            _assetMd5 = QuarafenUtils.GetMd5Hash(videoUrl); 
            _extension = Path.GetExtension(videoUrl);
			_completeCallback = completeCallback;
            _errorCallback = errorCallback;

            string fileLocation = FileManager.GetFileLocation(_assetMd5);

            // On a hit the complete callback runs on the caller's thread, before StartLoad
            // returns.
            if (fileLocation != null)
            {
                QuarafenLogger.LogDebug(string.Format("Ad [{0}] already exists in cache, no need to download.", videoUrl));
                completeCallback(fileLocation);
            }
            else
            {
                QuarafenLogger.LogDebug(string.Format("Ad [{0}] not found in cache, starting download.", videoUrl));
                _loadThread.Start();
            }

        }

        private void StartLoadThread()
        {
            QuarafenLogger.LogDebug(string.Format("StartLoadThread() : url = {0}", _videoUrl));
            NetLoad(_videoUrl);
        }

        public void Stop()
        {
            // Aborts the download thread and spins until it has ended before dropping the
            // reference.
            if (_loadThread.IsAlive)
            {
                _loadThread.Abort();
                while (_loadThread.IsAlive) { }
            }
            _loadThread = null;
        }

        private void NetLoad(string url)
        {
            //https on some iOS builds cause file async to fail find all files
            //this fix seems to fixes the dns resolution failure of http to https
            ServicePointManager.ServerCertificateValidationCallback += MyRemoteCertificateValidationCallback;
        
            try
            {
                if(url.IndexOf("http") == -1)
                {
                    url = "http://" + url;
                }

                Uri requestUri = new Uri(url);

                _client.DownloadProgressChanged += HandleProgressChanged;
                _client.DownloadDataCompleted += HandleFileDownloadComplete;
                _client.DownloadDataAsync(requestUri);
                    
                // Spins until the client is no longer busy, so the client is disposed only after
                // the download ends.
                while (_client.IsBusy) { }

                _client.Dispose();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Errors raised while starting the download are logged and passed to the error
                // callback; an abort from Stop is caught separately and goes to neither.
                QuarafenLogger.LogError("Error in NetLoad: " + ex.Message);
                _errorCallback();
                return;
            }
        }

        void HandleProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            bytesReceived = args.BytesReceived;
            totalBytesToReceive = args.TotalBytesToReceive;
            // Cast to float first so the ratio is not integer division; for example, 250000 of
            // 1000000 bytes gives 0.25.
            loadProgress = (float)bytesReceived / totalBytesToReceive;
        }
            
        void HandleFileDownloadComplete(object sender, DownloadDataCompletedEventArgs args)
        {
                
            // A download error is logged with any extra data entries, the handlers are detached
            // and the error callback is called; the complete callback is not.
            if(args.Error == null)
            {
                QuarafenLogger.LogDebug("Ad download completed: " + args.Result.Length + " bytes loaded");
            }
            else
            {
                QuarafenLogger.LogWarning("Interstitial Download Error: " + args.Error.Message);
                string completeErrorLog = "Interstitial Download Error: " + args.Error.Message;
                if(args.Error.Data.Count > 0)
                {
                    completeErrorLog += "Extra details:";
                    foreach (System.Collections.DictionaryEntry de in args.Error.Data) {
                        completeErrorLog += string.Format("Key: {0,-20}  Value: {1}", de.Key.ToString(), de.Value);
                    }
                }
                QuarafenLogger.LogError(completeErrorLog);
                _client.DownloadProgressChanged -= HandleProgressChanged;
                _client.DownloadDataCompleted -= HandleFileDownloadComplete;
                _errorCallback();
                return;
            }
            byte[] resultData = args.Result;
            string dataPath = null;
            // Empty data counts as a failure: the error callback runs and, with dataPath still
            // null, the complete callback is skipped.
            if(resultData.Length == 0)
            {
                QuarafenLogger.LogError("File downloaded with no data.");
                _errorCallback();
            }
            else
            {
                //the require '.zip' extension caused issues with video files on android,
                //so caching the ad with its original extension

                dataPath = FileManager.WriteAdToFile(_assetMd5, _extension, resultData, _errorCallback);
            }

            _client.DownloadProgressChanged -= HandleProgressChanged;
            _client.DownloadDataCompleted -= HandleFileDownloadComplete;

            if(dataPath != null)
            {
                _completeCallback(dataPath);
            }
        }
        /// <summary>
        /// Accepts the certificate when there are no policy errors and rejects any error set other
        /// than chain errors alone. For chain errors it rebuilds the chain with online revocation
        /// checks over the whole chain, once for each chain status that is not an unknown
        /// revocation status. It rejects when any rebuild fails, and accepts when every status is
        /// an unknown revocation status.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)   
        {   
            bool isOk = true;        
            if (sslPolicyErrors != SslPolicyErrors.None) {   
                if (sslPolicyErrors != SslPolicyErrors.RemoteCertificateChainErrors) {
                    return false;
                }
                for (int i=0; i<chain.ChainStatus.Length; i++) {            
                    if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown) {                
                        continue;            
                    }            
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;            
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;            
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan (0, 1, 0);            
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;            
                    bool chainIsValid = chain.Build ((X509Certificate2)certificate);   
                    if (!chainIsValid) {                
                        isOk = false;            
                    }        
                }    
            }
            return isOk;   
        }
    }
}

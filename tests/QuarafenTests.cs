/*
 * Runs the ad SDK end to end against a local AdServer. It covers startup configuration and session
 * events, interstitial download and playback, failure and no-fill handling, the player scene's
 * tracking and call to action, 3D object placements with view and gaze analytics, the sample scene
 * and an ad-gated unlock in the game. The constructor resets the listed SDK types' settable static
 * fields to defaults and reruns their static constructors, then routes web requests through the
 * server as the default proxy. Dispose stops the server and restores the proxy. Tests step frames
 * with Until and check the server's recorded requests and the host logs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Quarafen.Interface;
using Quarafen.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class QuarafenTests : IDisposable
{
    readonly AdServer server = AdServer.Start(0);
    /// <summary>
    /// Kept so Dispose can put the original proxy back for later tests.
    /// </summary>
    readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

    public QuarafenTests()
    {
        UnityHost.Reset();
        foreach (var type in new[] { typeof(AdManager), typeof(RemoteConnectionManager), typeof(QuarafenLogger), typeof(FileManager), typeof(UserConfiguration), typeof(MoviePlayer), typeof(DebugUi), typeof(AdsProxy),
            typeof(Singleton<RemoteConnectionManager>), typeof(Singleton<VideoLoadManager>), typeof(Singleton<DebugUi>) })
        {
            // Constant and readonly fields are skipped. Value types get a zeroed instance and
            // reference types get null.
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            // Rerunning the static constructor restores the field initializers that the loop just
            // cleared.
            if (type.TypeInitializer != null) type.TypeInitializer.Invoke(null, null);
        }
        // Every WebRequest now goes through the AdServer, so each request lands in
        // server.Requests.
        WebRequest.DefaultWebProxy = new WebProxy(server.BaseUrl);
        // Points the data path at the src folder four levels above the test assembly.
        UnityHost.DataPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(QuarafenTests).Assembly.CodeBase).LocalPath), "../../../../src"));
        GvrHead.HeadRotation = Quaternion.identity;
        GvrSettings.ViewerPlatform = GvrSettings.ViewerPlatformType.Cardboard;
        Scenes.Register();
        // An empty Back scene serves as the return target passed to TryPlayInterstitial.
        UnityHost.AddScene("Back", () => { });
    }

    public void Dispose()
    {
        server.Stop();
        WebRequest.DefaultWebProxy = proxy;
    }

    /// <summary>
    /// Steps frames with a 10 ms sleep each, so background requests can progress. It keeps going
    /// while done is false until both seconds × 30 frames and that many seconds of wall time have
    /// passed; seconds = 1 means at least 30 frames and one real second. Returns the final check.
    /// </summary>
    static bool Until(Func<bool> done, float seconds = 20f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; !done() && (i < seconds * 30 || clock.Elapsed.TotalSeconds < seconds); i++)
        {
            UnityHost.Frame();
            Thread.Sleep(10);
        }
        return done();
    }

    /// <summary>
    /// Creates the placement inside UnityHost.Build, setting its id and position there, and returns
    /// it to the caller.
    /// </summary>
    static T Placement<T>(string id, Vector3 position = default(Vector3)) where T : Placement
    {
        T placement = null;
        UnityHost.Build(() =>
        {
            placement = new GameObject(id).AddComponent<T>();
            placement.placementId = id;
            placement.transform.position = position;
        });
        return placement;
    }

    static void LookAt(string name)
    {
        GvrHead.HeadRotation = Quaternion.LookRotation(GameObject.Find(name).transform.position - Camera.main.transform.position);
    }

    /// <summary>
    /// Matches any log line that contains the text, unlike the exact count in GameTests.
    /// </summary>
    static bool Logged(string text) { return UnityHost.Logs.Any(l => l.Contains(text)); }

    bool Sent(string text) { return server.Requests.Any(r => r.Contains(text)); }

    string[] Events(string path)
    {
        // Extracts the eventType of each POST to /track plus path, in request order. The trailing
        // space requires the path to match exactly.
        return server.Requests.Where(r => r.StartsWith("POST /track" + path + " ")).Select(r => Regex.Match(r, "\"eventType\":\"(\\w+)\"").Groups[1].Value).ToArray();
    }

    static AdManager.AdManagerState State { get { return AdManager.Instance.currentState; } }

    [Fact]
    public void Q1_StartUpReadsTheSettingsFetchesTheConfigurationAndReportsTheSession()
    {
        Placement<InterstitialPlacement>("video2d-q1");
        Assert.True(Until(() => State == AdManager.AdManagerState.Validated));
        // The very first request is the configuration fetch for the default key and app id.
        Assert.Equal("GET /YOUR_SAMPLE_API_KEY/YOUR_SAMPLE_APP_ID.json", server.Requests[0]);
        Assert.True(Until(() => Sent("POST /ads [\"video2d-q1\"]")));

        // Pause, resume and quit each add one usage event after BeginSession, in that order.
        UnityHost.Pause(true);
        Assert.True(Until(() => Events("/usage").Length == 2));
        UnityHost.Pause(false);
        Assert.True(Until(() => Events("/usage").Length == 3));
        Application.Quit();
        UnityHost.Frame();
        Assert.True(Until(() => Events("/usage").Length == 4));
        Assert.Equal(new[] { "BeginSession", "PauseSession", "ResumeSession", "EndSession" }, Events("/usage"));
    }

    /// <summary>
    /// Each row gives the failure, its expected log line and the final state. Only the missing-key
    /// row leaves the placement active.
    /// </summary>
    [Theory]
    [InlineData("", "app", "The Quarafen field apiKey was not specified", AdManager.AdManagerState.AcquiringUserSettings)]
    [InlineData("key", "inactive-app", "This app has been disabled", AdManager.AdManagerState.FatalError)]
    [InlineData("key", "unknown-app", "App not found", AdManager.AdManagerState.FatalError)]
    [InlineData("key", "unreachable", "Unable to resolve host", AdManager.AdManagerState.FatalError)]
    [InlineData("key", "silent", "Unable to resolve host", AdManager.AdManagerState.FatalError)]
    public void Q1_StartUpStopsOnMissingKeysAndWhenTheAppIsNotServed(string apiKey, string appId, string message, AdManager.AdManagerState state)
    {
        UnityHost.DataPath = UnityHost.PersistentDataPath;
        new UserConfiguration { apiKey = apiKey, appId = appId }.Save();
        // unreachable uses a proxy with nothing listening, and silent uses a listener that never
        // answers; both must log the host-resolution error.
        if (appId == "unreachable") WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        var silent = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        if (appId == "silent") { silent.Start(); WebRequest.DefaultWebProxy = new WebProxy("http://" + silent.LocalEndpoint); }
        var placement = Placement<InterstitialPlacement>("video2d-q1");

        Assert.True(Until(() => Logged(message)));
        UnityHost.Run(1f);
        Assert.Equal(state, State);
        Assert.Equal(state != AdManager.AdManagerState.FatalError, placement.gameObject.activeSelf);
        // No ad request may be sent in any of these failures.
        Assert.False(Sent("POST /ads"));
    }

    [Fact]
    public void Q2_InterstitialIsDownloadedToTheCacheAndTryPlayInterstitialLoadsThePlayer()
    {
        var placement = Placement<InterstitialPlacement>("video2d-q2");
        bool ready = false;
        placement.AssetReady += () => ready = true;
        Assert.True(Until(() => ready));

        string file = placement.loadedAdUnit.fileLocation;
        // The cached file sits in persistentDataPath/Quarafen, and its bytes 4–7 must read ftyp,
        // the MP4 box type.
        Assert.Equal(Path.GetFullPath(Application.persistentDataPath + "/Quarafen"), Path.GetDirectoryName(file));
        Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 4, 4));
        // Playing loads QuarafenPlayer and sends exactly one Request event.
        Assert.True(placement.TryPlayInterstitial("Back"));
        UnityHost.Frame();
        Assert.Equal("QuarafenPlayer", SceneManager.GetActiveScene().name);
        Assert.True(Until(() => Events("/request").SequenceEqual(new[] { "Request" })));
    }

    /// <summary>
    /// Each id ends with a null queue entry and no ready unit, so none can play. Only paused
    /// deactivates the placement, only invalid logs its id and only nofill sets NoFill.
    /// </summary>
    [Theory]
    [InlineData("invalid-q2", true)]
    [InlineData("paused-q2", false)]
    [InlineData("nofill-q2", true)]
    [InlineData("vast-gone-q2", true)]
    public void Q2_UnfilledPlacementsFreeTheirSlot(string id, bool active)
    {
        var placement = Placement<InterstitialPlacement>(id);
        Assert.True(Until(() => State == AdManager.AdManagerState.Validated && AdManager.Instance.InterstitialAdUnitQueuesByPlacementId[id] == null));
        Assert.Equal(active, placement.gameObject.activeSelf);
        Assert.False(placement.AdUnitIsReady);
        Assert.Equal(id.StartsWith("invalid"), Logged("Invalid placement ID: [invalid-q2]"));
        Assert.Equal(id.StartsWith("nofill"), AdManager.NoFill);
        Assert.False(placement.TryPlayInterstitial("Back"));
    }

    [Fact]
    public void Q2_AFailedDownloadEndsOnlyItsOwnUnit()
    {
        var gone = Placement<InterstitialPlacement>("video2d-gone-q2");
        // The unit whose media download fails goes to Error. A second placement still becomes
        // ready, and no file-write error is logged.
        Assert.True(Until(() => Sent("GET /media/video2d-gone-q2") && AdManager.Instance.InterstitialAdUnitQueuesByPlacementId["video2d-gone-q2"].currentState == AdUnit.AdUnitState.Error));
        var placement = Placement<InterstitialPlacement>("video2d-q2");
        Assert.True(Until(() => placement.AdUnitIsReady));
        UnityHost.Run(0.1f);
        Assert.False(gone.AdUnitIsReady);
        Assert.False(Logged("Error writing ad to file"));
    }

    [Theory]
    [InlineData("vast-q3", "Cta2dButton", "Disabled")]
    [InlineData("video3d-q3", "Cta360Button", "Forced")]
    public void Q3_PlayerSceneReportsTheViewAndTheCallToActionThenReturns(string id, string button, string streamMode)
    {
        UnityHost.DataPath = UnityHost.PersistentDataPath;
        // Each row saves its own streamMode before the placement loads.
        new UserConfiguration { apiKey = "key", appId = "app", streamMode = streamMode }.Save();
        var placement = Placement<InterstitialPlacement>(id);
        Assert.True(Until(() => placement.AdUnitIsReady));
        string file = placement.loadedAdUnit.fileLocation;
        placement.TryPlayInterstitial("Back");
        Assert.True(Until(() => Events("/impression").Contains("Impression")));

        // Gaze rests on a wall at x = 3 first and then on the button. That hides the button, shows
        // a notification and posts one CallToAction, and adds a VAST click ping only for VAST ads.
        UnityHost.Build(() => new GameObject("Wall").AddComponent<BoxCollider>().transform.position = new Vector3(3f, 0f, 0f));
        LookAt("Wall");
        UnityHost.Frame();
        LookAt(button);
        Assert.True(Until(() => !GameObject.Find(button)));
        Assert.True(GameObject.Find("CtaNotification/Text"));
        Assert.True(Until(() => Events("/cta").SequenceEqual(new[] { "CallToAction" })));
        Assert.Equal(id.StartsWith("vast"), Until(() => Sent("GET /vast/event/click/"), 1f));

        // Even past frame 165 plus 300 ms, no thirdQuartile ping has been sent. After the return
        // to Back, all five impression events must arrive within a second, plus fourthQuartile and
        // complete for VAST.
        var video = UnityEngine.Object.FindObjectOfType<UnityEngine.Video.VideoPlayer>();
        Assert.True(Until(() => video.frame > 165));
        Thread.Sleep(300);
        Assert.False(Sent("/vast/event/thirdQuartile/"));
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Back"));
        Assert.True(Until(() => Events("/impression").Length == 5 && (!id.StartsWith("vast") || Sent("/vast/event/fourthQuartile/") && Sent("/vast/event/complete/")), 1f));
        Assert.Equal(new[] { "Impression", "DisplayFirstQuartile", "DisplaySecondQuartile", "DisplayThirdQuartile", "DisplayFourthQuartile" }, Events("/impression"));
        // The cached file is deleted after playback, and no NullReferenceException may be logged.
        Assert.False(File.Exists(file));
        Assert.False(Logged("NullReferenceException"));
        if (id.StartsWith("vast"))
        {
            // A second VAST unit whose file is deleted before playing must log a play error and
            // return to Back, without the missing-file message.
            var next = Placement<InterstitialPlacement>(id);
            Assert.True(Until(() => next.AdUnitIsReady));
            File.Delete(next.loadedAdUnit.fileLocation);
            next.TryPlayInterstitial("Back");
            Assert.True(Until(() => Logged("Error playing video ad unit") && SceneManager.GetActiveScene().name == "Back"));
            Assert.False(Logged("doesn't exist"));

            // Reduces each VAST GET to its last path word. The wrapper and inline fetches must
            // come first, then the quartiles in order.
            var pings = server.Requests.Select(r => Regex.Match(r, "^GET /vast/(event/)?(\\w+)").Groups[2].Value).Where(p => p != "").ToList();
            Assert.Equal(new[] { "wrapper", "inline" }, pings.Take(2));
            Assert.True(pings.IndexOf("firstQuartile") < pings.IndexOf("midpoint") && pings.IndexOf("midpoint") < pings.IndexOf("thirdQuartile") && pings.IndexOf("thirdQuartile") < pings.IndexOf("fourthQuartile"));
        }
    }

    [Fact]
    public void Q4_Object3dPlacementFitsTheModelAndReportsViewAndGaze()
    {
        // The camera carries GvrHead so head rotation drives the view. Starting at 90° yaw, it
        // faces away from the placement at z = 6.
        UnityHost.Build(() => new GameObject("Main Camera", typeof(Camera), typeof(GvrHead)).tag = "MainCamera");
        Placement<Object3dPlacement>("object3d-gone-q4", new Vector3(0f, 0f, -6f));
        var placement = Placement<Object3dPlacement>("object3d-q4", new Vector3(0f, 0f, 6f));
        placement.transform.localScale = Vector3.one * 2f;
        GvrHead.HeadRotation = Quaternion.Euler(0f, 90f, 0f);

        // The gone placement gets no asset and logs the null-asset line, while the main placement
        // gets its mesh.
        Assert.True(Until(() => placement.GetComponentInChildren<MeshRenderer>() != null && Logged("Acquired asset came back null")));
        // A placement half a unit from the loaded one is deactivated and logged as too close.
        var tooClose = Placement<Object3dPlacement>("object3d-q4-near", new Vector3(0.5f, 0.5f, 6f));
        UnityHost.Frame();
        Assert.False(tooClose.gameObject.activeSelf);
        Assert.True(Logged("positioned too close"));
        var bounds = placement.GetComponentInChildren<MeshRenderer>().bounds;
        // The model is fitted to its placement: centred on it and sized to its scale of 2.
        Assert.True(bounds.center == new Vector3(0f, 0f, 6f) && bounds.size == Vector3.one * 2f);
        Assert.Empty(Events("/analytics"));

        // 28° yaw brings the placement into view without gaze. Facing it starts gaze and sends one
        // Request and one Impression. Turning away sends EndGaze and LeaveView in either order,
        // hence the sort.
        GvrHead.HeadRotation = Quaternion.Euler(0f, 28f, 0f);
        Assert.True(Until(() => Events("/analytics").Length == 1));
        GvrHead.HeadRotation = Quaternion.identity;
        Assert.True(Until(() => Events("/analytics").Length == 2 && Events("/request").Length == 1 && Events("/impression").Length == 1));
        Assert.Equal(new[] { "Request", "Impression" }, Events("/request").Concat(Events("/impression")));
        GvrHead.HeadRotation = Quaternion.Euler(0f, 90f, 0f);
        Assert.True(Until(() => Events("/analytics").Length == 4));
        Assert.Equal(new[] { "EnterView", "StartGaze", "EndGaze", "LeaveView" }, Events("/analytics").Take(2).Concat(Events("/analytics").Skip(2).OrderBy(e => e)));

        // A cache load cut off by TerminateAllConnections must not stop the next placement from
        // loading.
        Placement<Object3dPlacement>("object3d-q4-cut", new Vector3(0f, 0f, -12f));
        Assert.True(Until(() => RemoteConnectionManager.loadFromCacheCoroutine != null));
        Singleton<RemoteConnectionManager>.Instance.TerminateAllConnections();
        var after = Placement<Object3dPlacement>("object3d-q4-after", new Vector3(6f, 0f, 0f));
        Assert.True(Until(() => after.GetComponentInChildren<MeshRenderer>() != null));
    }

    [Fact]
    public void Q5_SampleSceneTriggersRespondToGazeAndTheDebugPanelShowsTheSdkMessages()
    {
        UnityHost.LoadScene("QuarafenSampleScene");
        var trigger = GameObject.Find("InterstitialTrigger").GetComponent<InterstitialSampleTrigger>();
        // The trigger stays disabled until the SDK is ready. It then shows its prompt, and the 3D
        // placement holds two children.
        Assert.False(trigger.GetComponent<Button>().interactable);
        Assert.True(Until(() => trigger.buttonText.text == "Look Here To\nPlay Interstitial" && GameObject.Find("Object3dPlacement/Contents").transform.childCount == 2));
        Assert.True(trigger.GetComponent<Button>().interactable);

        // After CREATE PLACEMENTS only two Object3dPlacements remain, and 20 too-close lines are
        // logged.
        UnityHost.Press("CREATE PLACEMENTS");
        UnityHost.Run(0.1f);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Object3dPlacement>().Length);
        Assert.Equal(20, UnityHost.Logs.Count(l => l.Contains("positioned too close")));

        // Gazing at AdRevolveTrigger for 1.4 s sends one object3d-sample ad request, and a second
        // follows within a second.
        LookAt("InterstitialTrigger");
        UnityHost.Run(1f);
        LookAt("AdRevolveTrigger");
        UnityHost.Run(1.4f);
        Assert.Single(server.Requests, r => r.Contains("[\"object3d-sample\"]"));
        Assert.True(Until(() => server.Requests.Count(r => r.Contains("[\"object3d-sample\"]")) >= 2, 1f));

        // Looking up first resets gaze. After 1.4 s on the interstitial trigger the scene is
        // unchanged, and within another 0.2 s the player loads.
        GvrHead.HeadRotation = Quaternion.Euler(-60f, 0f, 0f);
        UnityHost.Run(0.1f);
        LookAt("InterstitialTrigger");
        UnityHost.Run(1.4f);
        Assert.Equal("QuarafenSampleScene", SceneManager.GetActiveScene().name);
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "QuarafenPlayer", 0.2f));
        // The debug panel shows exactly five lines of SDK messages, including the play attempt.
        var lines = GameObject.Find("DebugUi/Text").GetComponent<Text>().text.Split('\n');
        Assert.Equal(5, lines.Length);
        Assert.Contains("[Quarafen] Attempting to play interstitial.", lines);
    }

    [Fact]
    public void J9_AdGatedUnlockOnCardboardPlaysAnAdAndRewardsTheReturn()
    {
        // On Cardboard, UnlockFreeMode plays an ad in QuarafenPlayer, then lands in Caverns with
        // Ads:Finished logged.
        UnityHost.LoadScene("MainMenu");
        Assert.True(Until(() => Platform.IsPurchasingReady()));
        UnityHost.Press("UnlockFreeMode");
        UnityHost.Frame();
        Assert.Equal("QuarafenPlayer", SceneManager.GetActiveScene().name);
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Caverns"));
        UnityHost.Frame();
        Assert.Contains("Analytics: Ads:Finished", UnityHost.Logs);
    }
}

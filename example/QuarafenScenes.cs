// The Quarafen ad SDK's scenes, built in code: the interstitial player and the SDK's sample scene.
using Quarafen.Interface;
using Quarafen.Internal;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void RegisterQuarafen()
    {
        LayerMask.DeclareLayer(9, AdManager.QUARAFEN_LAYER_NAME);
        UnityHost.AddScene("QuarafenPlayer", QuarafenPlayer);
        UnityHost.AddScene("QuarafenSampleScene", QuarafenSampleScene);
    }

    static void QuarafenPlayer()
    {
        var camera = QuarafenCamera();
        var launcher = camera.AddComponent<InterstitialLauncher>();
        camera.AddComponent<GazeSelector>().enabled = false;
        launcher.reticle = QuarafenObject("Reticle", camera.transform, new Vector3(0f, 0f, 2f));
        launcher.reticle.SetActive(false);

        var notification = new GameObject("CtaNotification");
        notification.AddComponent<ParticleSystem>();
        notification.AddComponent<AudioSource>();
        var text = QuarafenObject("Text", notification.transform, Vector3.zero);
        text.AddComponent<TextMesh>().text = "Check your notifications";
        text.SetActive(false);
        var cta = notification.AddComponent<CtaNotification>();
        cta._textMeshes = new[] { text.GetComponent<TextMesh>() };

        launcher.cta2dButton = QuarafenCtaButton("Cta2dButton", new Vector3(0f, -3f, 5.5f), cta);
        launcher.cta360Button = QuarafenCtaButton("Cta360Button", new Vector3(0f, -2f, 2f), cta);
        var player2d = new GameObject("Player2d");
        QuarafenMesh("Screen", player2d.transform, new Vector3(0f, 0f, 6f), new Vector3(8f, 4.5f, 1f));
        launcher.player2d = UnityHost.AsPrefab(player2d);
        launcher.player360 = UnityHost.AsPrefab(QuarafenMesh("Player360", null, Vector3.zero, new Vector3(-20f, 20f, 20f)));
    }

    static void QuarafenSampleScene()
    {
        var camera = QuarafenCamera();
        var gaze = camera.AddComponent<SampleGazeSelection>();
        gaze.reticle = QuarafenObject("Reticle", camera.transform, new Vector3(0f, 0f, 2f)).AddComponent<Image>();
        gaze.fillImage = QuarafenObject("Fill", gaze.reticle.transform, Vector3.zero).AddComponent<Image>();

        var interstitial = QuarafenObject("InterstitialPlacement", null, Vector3.zero).AddComponent<InterstitialPlacement>();
        interstitial.placementId = "video2d-sample";
        var object3d = QuarafenObject("Object3dPlacement", null, new Vector3(0f, 0f, 8f)).AddComponent<Object3dPlacement>();
        object3d.placementId = "object3d-sample";
        object3d.transform.localScale = Vector3.one * 2f;
        QuarafenTrigger<InterstitialSampleTrigger>("InterstitialTrigger", new Vector3(-1.5f, 0f, 4f)).interstitialControl = interstitial;
        QuarafenTrigger<AdRevolveSampleTrigger>("AdRevolveTrigger", new Vector3(1.5f, 0f, 4f)).object3dControl = object3d;

        var debug = new GameObject("DebugUi");
        debug.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 160f);
        QuarafenObject("Text", debug.transform, Vector3.zero).AddComponent<Text>();
        debug.AddComponent<DebugUi>();
        new GameObject("SpawnPlacements").AddComponent<SpawnPlacements>();
    }

    static GameObject QuarafenCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<GvrHead>();
        camera.transform.localRotation = GvrHead.HeadRotation;
        return camera;
    }

    static GameObject QuarafenObject(string name, Transform parent, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static GameObject QuarafenMesh(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        var go = QuarafenObject(name, parent, position);
        go.transform.localScale = scale;
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        return go;
    }

    static GameObject QuarafenCtaButton(string name, Vector3 position, CtaNotification notification)
    {
        var go = QuarafenObject(name, null, position);
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.6f, 0.1f);
        var button = go.AddComponent<CtaButton>();
        button.fillRenderer = QuarafenMesh("Fill", go.transform, Vector3.zero, new Vector3(2f, 0.6f, 0.05f)).GetComponent<MeshRenderer>();
        button.notification = notification;
        go.SetActive(false);
        return go;
    }

    static T QuarafenTrigger<T>(string name, Vector3 position) where T : SampleTrigger
    {
        var go = QuarafenObject(name, null, position);
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.1f);
        var trigger = go.AddComponent<T>();
        trigger.buttonText = QuarafenObject("Text", go.transform, Vector3.zero).AddComponent<Text>();
        return trigger;
    }
}

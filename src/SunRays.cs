/*
 * Pushes sun-ray and deep settings to global shader state. Two static switches toggle global
 * shader keywords, so they apply to every material at once and are shared by all instances. Start
 * turns both on and uploads the inspector values, and the Setup context menu re-uploads them after
 * edits. ExecuteInEditMode makes Start run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SunRays : MonoBehaviour
{
    private static bool _sunShaftsEnabled = true;
    public static bool SunShaftsEnabled {
        get {
            return _sunShaftsEnabled;
        }
        set {
            _sunShaftsEnabled = value;
            if (_sunShaftsEnabled) {
                Shader.EnableKeyword("SUN_RAYS_ON"); //Shafts Enabled
            } else {
                Shader.DisableKeyword("SUN_RAYS_ON"); //Shafts Disabled
            }
        }
    }
    
    private static bool _deepsEnabled = true;
    public static bool DeepsEnabled {
        get {
            return _deepsEnabled;
        }
        set {
            _deepsEnabled = value;
            // The keyword is inverted: enabling deeps disables __NO_SUN_DEEP, and disabling them
            // enables it.
            if (_deepsEnabled) {
                Shader.DisableKeyword("__NO_SUN_DEEP"); //Deeps Enabled
            } else {
                Shader.EnableKeyword("__NO_SUN_DEEP"); //Deeps Disabled
            }

        }
    }

    [Header("Deep")]
    public Matrix4x4 DeepMatrix;
    public Vector3 DeepCameraPosition;
    public float DeepFar;
    public float CausticsDeepFactor = 1.0f;
    public Texture2D DeepTex;
    public Color32 DeepFogColor;
    public Vector4 Offset = new Vector4(0.472f, 0.306f, 0f, 0f);
    public float DeepTreshold = 16f;

    public Texture2D SunTex;
    public float Scale;
    public float Scale2;
    public float Speed1;
    public float Speed2;

    void Start ()
    {
        EnableSun();
        DeepsEnabled = true;
        
        Setup();
        Shader.EnableKeyword("SUN_RAYS_ON");
    }

    [ContextMenu("Setup")]
    void Setup()
    {
        // These are global values, so they reach every shader that declares these names.
        Shader.SetGlobalFloat("_Scale", Scale);
        Shader.SetGlobalFloat("_Scale2", Scale2);
        Shader.SetGlobalFloat("_Speed1", Speed1);
        Shader.SetGlobalFloat("_Speed2", Speed2);
        Shader.SetGlobalTexture("_SunTex", SunTex);
        Shader.SetGlobalVector("_DeepOffset", Offset);
        Shader.SetGlobalFloat("_DeepTreshold", DeepTreshold);


        Shader.SetGlobalTexture("_EnvDeep", DeepTex);
        Shader.SetGlobalMatrix("_WorldToDeepProj", DeepMatrix);
        Shader.SetGlobalFloat("_DeepFar", DeepFar);
        // Derived distances: with DeepFar 100 and CausticsDeepFactor 1.0, _CausticsDeepFar is 100
        // and _HalfDeepFar is 50.
        Shader.SetGlobalFloat("_CausticsDeepFar", DeepFar * CausticsDeepFactor);
        Shader.SetGlobalFloat("_HalfDeepFar", DeepFar * 0.5f);
        // Only the height of DeepCameraPosition is uploaded.
        Shader.SetGlobalFloat("_DeepHeight", DeepCameraPosition.y);
        Shader.SetGlobalColor("_DeepFogColor", DeepFogColor);
    }

    [ContextMenu("Enable sun")]
    public void EnableSun()
    {
        SunShaftsEnabled = true;
    }

    [ContextMenu("Disable sun")]
    public void DisableSun()
    {
        SunShaftsEnabled = false;
    }
}

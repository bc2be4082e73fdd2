/*
 * Detects whether the app runs on a Daydream or Cardboard viewer and configures input to match,
 * choosing either a controller with a laser and the Daydream menu or a gaze reticle with the
 * generic menu. It offers static queries for the back and quit buttons, so other scripts do not
 * branch on platform themselves. On Daydream, unlocks go through in-app purchasing; elsewhere they
 * go through a rewarded ad, and IsPurchasingReady gates both paths. DisableInput and RestoreInput
 * find the scene's instance and rerun the same input setup.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class Platform : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scene loads, and the analytics events are sent only on the first
    /// Awake of a run.
    /// </summary>
    private static bool _firstStart = true;
    public GvrReticlePointer pointer;
    public GvrLaserPointer laser;
    public GvrControllerVisualManager controller;
    public AdsProxy ads;
    public Transform daydreamMenu;
    public Transform genericMenu;
    public bool useControllerInEditor;

    [Header("Localization")]
    public string touchPadId;
    public string appButtonId;

    [SerializeField]
    private InputRegime _inputRegime;

    public enum InputRegime
    {
        Default = 0,
        Controller = 1,
        Reticle = 2,
        None = 3,
    }

    public static bool IsDaydream
    {
        get
        {
            // Always false in the editor, whatever viewer platform is configured.
            return !Application.isEditor && GvrSettings.ViewerPlatform == GvrSettings.ViewerPlatformType.Daydream;
        }
    }

    public static bool IsBackPressed()
    {
        // The editor and Cardboard use Escape, while a Daydream device uses the controller app
        // button.
        if (Application.isEditor || !IsDaydream)
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }

        if (IsDaydream)
        {
            return GvrController.AppButtonDown;
        }

        //cardboard logic 
        return Input.GetKeyDown(KeyCode.Escape);
    }

    public static bool IsQuitPressed()
    {
        // On Android, the system back key arrives as Escape. Off Daydream this method always
        // returns false.
        if (IsDaydream)
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }
       
        //cardboard logic 
        return false;
    }

    private void Awake()
    {
        if (_firstStart)
        {
            _firstStart = false;
            Analytics.CustomEvent("version_" + Application.version ?? "unknown");

            Analytics.CustomEvent(IsDaydream ? "Platform:Daydream" : "Platform:Cardboard");
            Debug.Log(IsDaydream ? "Platform - Daydream" : "Platform - Cardboard");
        }

        if (Application.isEditor && _inputRegime != InputRegime.None)
        {
            SetupInput(_inputRegime, true);
        }
        else
        {
            SetupInput(InputRegime.Default, true);
        }

        // Daydream initializes the store. Other platforms enable the ads object if one is
        // assigned.
        if (IsDaydream)
        {
            Purchaser.Instance.InitializePurchasing();
        }
        else if (ads)
        {
            ads.gameObject.SetActive(true);
        }
    }

    private void UpdateLocalization()
    {
        Tools.SetLocale(controller.transform, "TouchPadInsideText", this.touchPadId);
        Tools.SetLocale(controller.transform, "TouchPadOutsideText", this.touchPadId);
        Tools.SetLocale(controller.transform, "AppButtonInsideText", this.appButtonId);
        Tools.SetLocale(controller.transform, "AppButtonOutsideText", this.appButtonId);
    }

    public static bool HasController()
    {
        // Unlike IsDaydream, this does not exclude the editor.
        return GvrSettings.ViewerPlatform == GvrSettings.ViewerPlatformType.Daydream;
    }

    private void SetupInput(InputRegime regime, bool changeMenu = true)
    {
        _inputRegime = regime;

        if (_inputRegime == InputRegime.Default)
        {
            // Default resolves by platform, so Daydream gets Controller and anything else gets
            // Reticle.
            _inputRegime = IsDaydream ? InputRegime.Controller : InputRegime.Reticle;
            if (_inputRegime == InputRegime.Controller && Application.isEditor && !useControllerInEditor)
            {
                _inputRegime = InputRegime.Reticle;
            }
        }

        if (_inputRegime == InputRegime.Reticle)
        {
            Tools.SetActive(pointer, true);
            Tools.SetActive(controller, false);
            if (changeMenu)
            {
                Tools.SetActive(daydreamMenu, false);
                Tools.SetActive(genericMenu, true);
            }

            //set reticule as main pointer
            pointer.SetAsMainPointer();
        }
        else if (_inputRegime == InputRegime.Controller) //daydream
        {
            Tools.SetActive(pointer, false);
            Tools.SetActive(controller, true);
            if (changeMenu)
            {
                Tools.SetActive(daydreamMenu, true);
                Tools.SetActive(genericMenu, false);
            }

            //set laser as main pointer
            laser.SetAsMainPointer();

            //update hint localization
            UpdateLocalization();
        }
        else
        {
            Tools.SetActive(controller, false);
            Tools.SetActive(pointer, false);
            if (changeMenu)
            {
                Tools.SetActive(daydreamMenu, false);
                Tools.SetActive(genericMenu, false);
            }
            // With no pointer registered, gaze and controller input no longer drive the UI.
            GvrPointerManager.Pointer = null;
        }
    }

    public static void DisableInput()
    {
        var platform = FindObjectOfType<Platform>();
        if (platform)
        {
            // changeMenu false leaves the menus as they were, while the pointers are switched off.
            platform.SetupInput(InputRegime.None, false);
        }
    }

    public static void RestoreInput(InputRegime regime = InputRegime.Default)
    {
        var platform = FindObjectOfType<Platform>();
        if (platform)
        {
            // A default argument re-resolves the regime from the platform.
            platform.SetupInput(regime);
        }
    }

    public static bool IsPurchasingReady()
    {
        if (IsDaydream)
        {
            // On Daydream, readiness means the store is initialized; elsewhere it means an ad is
            // loaded.
            return Purchaser.Instance.IsInitialized();
        }
        else
        {
            return AdsProxy.Instance != null &&
                AdsProxy.Instance.IsReady();
        }
    }
    public static void UnlockCaverns(string returningSceneName = "")
    {
        // When not ready, this returns without any feedback.
        if (!IsPurchasingReady())
        {
            return;
        }

        if (IsDaydream)
        {
            Purchaser.Instance.Unlock(Purchaser.kCavernsUnlock);
        }
        else
        {
            if (AdsProxy.Instance != null)
            {
                //setup unlocker
                AdsProxy.Instance.Play(AdsProxy.Reward.SceneEnter, returningSceneName);
            }
            else
            {
                Debug.LogError("Purchasing unavailable");
            }
        }
    }

    public static void MakePurchase(string purchase, string returningSceneName = "")
    {
        if (!IsPurchasingReady())
        {
            return;
        }

        if (IsDaydream)
        {
            Purchaser.Instance.Unlock(purchase);
        }
        else
        {
            // On Cardboard the purchase id is not used. An ad plays only when a return scene is
            // given, and otherwise an error is logged.
            if (AdsProxy.Instance != null && !string.IsNullOrEmpty(returningSceneName))
            {
                AdsProxy.Instance.Play(AdsProxy.Reward.SceneEnter, returningSceneName);
            }
            else
            {
                Debug.LogError("Purchasing can't purchase on Cardboard!");
            }
        }
    }
}

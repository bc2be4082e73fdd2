/*
 * Shows an in-game popup on Daydream, or in the editor, that lets the player continue the current
 * game or switch to the Caverns or Cemetery scene, buying a scene first when it is locked. Start
 * registers the one live instance and hides it. The static Show stores a continue callback, places
 * the popup at the head and activates it. Continue hides it, runs that callback once and disables
 * input. While the popup is active, LateUpdate keeps it at the head and turns it to the head's
 * yaw. Update switches the lock and waiting markers by unlock state and store readiness.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class DaydreamIngamePopup : MonoBehaviour
{
    /// <summary>
    /// Set only in Start on Daydream or in the editor, and cleared in OnDestroy, so Show does
    /// nothing when no popup exists.
    /// </summary>
    static DaydreamIngamePopup _instance;

    [SerializeField]
    protected Transform[] freeModeLocks;
    [SerializeField]
    protected Transform[] cemeteryModeLocks;
    [SerializeField]
    protected Transform[] waitingMarkers;

    public Transform head;
    public float distance = 2.5f;
    // Angle treshold when UI will be centered with respect to the head.
    public float treshold = 12.0f;
    
    /// <summary>
    /// Static and shared: Continue runs it and then clears it, so one Show leads to at most one
    /// callback.
    /// </summary>
    static Action _continueCallback; 
    
    private void Start()
    {
        // Outside Daydream and the editor the popup is destroyed, so _instance stays null.
        if (!Platform.IsDaydream && !Application.isEditor)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            // Hidden until Show; an inactive object gets no Update or LateUpdate, so tracking and
            // marker refresh run only while it is shown.
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    public static void Show(Action continueCallback)
    {
        DaydreamIngamePopup p = _instance;
        // Unity's object test is also false for a destroyed popup.
        if (p) 
        {
            _continueCallback = continueCallback;
            Platform.RestoreInput(Platform.InputRegime.Default);
            // Forced, so the yaw snaps to the head even when within the threshold.
            p.FitInView(true);
            p.gameObject.SetActive(true);
        }
    }

    // Keeps the popup at the head and turns it towards the head's yaw once the threshold is crossed.
    private void FitInView(bool forced) 
    {
        transform.position = head.position;

        // The difference is taken on raw Euler degrees: a popup yaw of 20 against a head yaw of 5
        // gives 15, which is over 12, so the popup turns; 10 against 5 leaves it still.
        float targetYAngle = head.eulerAngles.y;
        Vector3 euler = transform.eulerAngles;
        // Only update rotation if this is the first time or if we cross our treshold angle.
        if (forced || Mathf.Abs(euler.y - targetYAngle) > treshold)
        {
            euler.y = targetYAngle;
            transform.eulerAngles = euler;
        }
    }

    void LateUpdate()
    {
        FitInView(false);
    }

    private void Update()
    {
        bool anyModeLock = !GameManager.IsCavernsUnlocked || !GameManager.IsCemeteryUnlocked;
        // While any mode is locked and the store is not ready, both lock sets are hidden and only
        // the waiting markers show; otherwise each lock set follows its own unlock flag.
        if (anyModeLock && !Platform.IsPurchasingReady()) 
        {
            SetActive(freeModeLocks, false);
            SetActive(cemeteryModeLocks, false);
            SetActive(waitingMarkers, true);
        }
        else
        {
            SetActive(freeModeLocks, GameManager.IsCavernsUnlocked);
            SetActive(cemeteryModeLocks, GameManager.IsCemeteryUnlocked);
            SetActive(waitingMarkers, false);
        }
    }

    public void Continue()
    {
        if (_continueCallback != null)
        {
            // The popup is hidden before the callback runs; the callback is then cleared, so
            // further Continue presses do nothing.
            gameObject.SetActive(false);
            _continueCallback();
            _continueCallback = null;
            Platform.DisableInput();
        }
    }

    public void StartCaverns()
    {
        Analytics.CustomEvent("IngamePopup:Caverns");
        // The scene loads directly only on Daydream with the mode unlocked; any other case, the
        // editor included, goes through the unlock or purchase path.
        if (Platform.IsDaydream && GameManager.IsCavernsUnlocked)
        {
            GameManager.Mode = GameMode.Free;
            ScreenManager.Instance.LoadScene("Caverns");
        }
        else
        {
            Platform.UnlockCaverns("Caverns");
        }
    }

    public void StartCemetery()
    {
        Analytics.CustomEvent("IngamePopup:Cemetery");
        if (Platform.IsDaydream && GameManager.IsCemeteryUnlocked)
        {
            GameManager.Mode = GameMode.Free;
            ScreenManager.Instance.LoadScene("Cemetery");
        }
        else
        {
            Platform.MakePurchase(Purchaser.kCemeteryUnlock, "Cemetery");
        }
    }

    /// <summary>
    /// Null or destroyed entries are skipped.
    /// </summary>
    static void SetActive(Transform[] tforms, bool active) 
    {
        foreach (Transform tform in tforms) 
        {
            if (tform) {
                tform.gameObject.SetActive(active);
            }
        }
    }
}

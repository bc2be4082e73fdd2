/*
 * Bridge from the game to the Quarafen interstitial. Play shows the ad and remembers the reward,
 * which is granted when the video completes. The state is static, because the scene and this proxy
 * are replaced by the player scene while the ad plays.
 */
using UnityEngine;
using Quarafen.Interface;
using Quarafen.Internal;

public class AdsProxy : MonoBehaviour
{
    public enum Reward
    {
        SceneEnter,
    }

    public static AdsProxy Instance { get; private set; }

    public InterstitialPlacement placement;

    private static Reward? _pendingReward;
    private static Reward? _grantedReward;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool IsReady()
    {
        return placement.AdUnitIsReady;
    }

    public void Play(Reward reward, string returningSceneName)
    {
        if (placement.TryPlayInterstitial(returningSceneName))
        {
            _pendingReward = reward;
            MoviePlayer.OnVideoCompleted -= OnVideoCompleted;
            MoviePlayer.OnVideoCompleted += OnVideoCompleted;
        }
    }

    private static void OnVideoCompleted()
    {
        MoviePlayer.OnVideoCompleted -= OnVideoCompleted;
        _grantedReward = _pendingReward;
        _pendingReward = null;
    }

    public static bool CheckAdsReward(Reward reward)
    {
        if (_grantedReward != reward)
        {
            return false;
        }
        _grantedReward = null;
        return true;
    }

    public static void OnGameSceneExit()
    {
        MoviePlayer.OnVideoCompleted -= OnVideoCompleted;
        _pendingReward = null;
        _grantedReward = null;
    }
}

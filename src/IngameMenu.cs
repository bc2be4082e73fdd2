/*
 * Button handlers that give the player an ads reward, start the Caverns unlock, or play through
 * AdsProxy with a scene-enter reward naming GameScene.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class IngameMenu : MonoBehaviour
{
    public void BoostSpeed()
    {
        FindObjectOfType<XPlayer>().GiveAdsReward();
    }

    public void UnlockFreeMode()
    {
        Platform.UnlockCaverns("Caverns");
    }

    public void StartGame()
    {
        AdsProxy.Instance.Play(AdsProxy.Reward.SceneEnter, "GameScene");
    }
}

using UnityEngine;
using UnityEngine.Analytics;

public class IngameMenu : MonoBehaviour
{
    public void BoostSpeed()
    {
    }

    public void UnlockFreeMode()
    {
    }

    public void StartGame()
    {
        AdsProxy.Instance.Play(AdsProxy.Reward.SceneEnter, "GameScene");
    }
}

using UnityEngine;
using Quarafen.Interface;
using Quarafen.Internal;
using UnityEngine.SceneManagement;


namespace Quarafen.Interface
{
    /// <summary>
    /// The godobject for the Quarafen Platform within the context of an application Scene. This game object
    /// needs to be added to each Scene where Quarafen Placements will be added.
    /// 
    /// Initialization is sequenced and lazily invoked upon first registration of a placement
    /// </summary>
    public class QuarafenPlatform : MonoBehaviour
    {
        #region Public Methods
        public static void Initialize()
        {
            AdManager.Instance.Initialize();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            AdManager.Instance.OnApplicationPause(pauseStatus);
        }

        void OnApplicationQuit()
        {
            AdManager.Instance.OnApplicationQuit();
        }
        #endregion
    }
}

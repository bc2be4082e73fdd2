/*
 * MonoBehaviour that, once Start runs, persists across scene loads and opens URLs through
 * Application.OpenURL.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public class iOSURLHandler : MonoBehaviour
    {
        public iOSURLHandler()
        {

        }

        private void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Opens the URL.
        /// </summary>
        /// <param name="url">URL.</param>
        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }
}

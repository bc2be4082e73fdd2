/*
 * Lazy singleton for MonoBehaviours: Instance finds a scene object of type T on first use and
 * caches it, searching again whenever the cache is null or its object has been destroyed.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;
        protected Singleton() { }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }
                return _instance;
            }
        }
    }
}

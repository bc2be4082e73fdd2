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
                if (Singleton<T>._instance == null)
                {
                    Singleton<T>._instance = (T)FindObjectOfType(typeof(T));
                }
                return Singleton<T>._instance;
            }
        }
    }
}

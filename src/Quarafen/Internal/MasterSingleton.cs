using UnityEngine;

namespace Quarafen.Internal
{
    public abstract class MasterSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected MasterSingleton() { }
        protected void InitializeBase()
        {
            if (MasterSingleton<T>.Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                if (Singleton<T>._instance == null)
                {
                    Singleton<T>._instance = (T)FindObjectOfType(typeof(T));
                }

                DontDestroyOnLoad(gameObject);

                Initialize();
            }
        }

        protected virtual void Initialize() { }
    }
}

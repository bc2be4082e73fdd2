/*
 * Singleton base whose subclasses call InitializeBase: a duplicate T destroys its own GameObject,
 * while the instance that is kept holds its object across scene loads and then runs the
 * overridable Initialize.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public abstract class MasterSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected MasterSingleton() { }
        protected void InitializeBase()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }

                DontDestroyOnLoad(gameObject);

                Initialize();
            }
        }

        protected virtual void Initialize() { }
    }
}

/*
 * Singleton base that adds only a protected constructor; Instance comes from Singleton's lazy
 * lookup.
 */
using UnityEngine;

namespace Quarafen.Internal
{
    public abstract class DependentSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected DependentSingleton() { }
    }
}

/*
 * Pool of Poolable instances, kept per prefab. Create reuses a released instance of the prefab or
 * instantiates a new one; Release deactivates an instance and keeps it for the next Create.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    private static readonly Dictionary<Poolable, Stack<Poolable>> _released = new Dictionary<Poolable, Stack<Poolable>>();
    private static readonly Dictionary<Poolable, Poolable> _prefabs = new Dictionary<Poolable, Poolable>();

    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T : Poolable
    {
        T obj;
        Stack<Poolable> released;
        if (_released.TryGetValue(prefab, out released) && released.Count > 0)
        {
            obj = (T)released.Pop();
        }
        else
        {
            obj = Object.Instantiate(prefab);
            _prefabs[obj] = prefab;
        }

        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.gameObject.SetActive(true);
        obj.Init();
        return obj;
    }

    public static void Release(Poolable obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.gameObject.SetActive(false);

        var prefab = _prefabs[obj];
        Stack<Poolable> released;
        if (!_released.TryGetValue(prefab, out released))
        {
            released = new Stack<Poolable>();
            _released[prefab] = released;
        }
        released.Push(obj);
    }

    public static void Clear()
    {
        _released.Clear();
        _prefabs.Clear();
    }
}

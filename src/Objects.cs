/*
 * Pool-manager contracts: a disposable pool that reports its allocation count and empty or full
 * state, items reset through Init, and objects that react to priority changes.
 */
using System;
using UnityEngine;

public interface IObjectPool : IDisposable
{
    int NumAllocatedObjects { get; }
    bool IsPoolEmpty { get; }
    bool IsPoolFull { get; }

    void Clear();

    void Allocate(int amount);


}

public interface IPoolItem
{
    void Init();
}

/// <summary>
/// Interface that allows an object to adjust its priority based on continous values.
/// </summary>
public interface IPriorityCallback
{
    void OnPriorityChanged(SchedulePriority priority);
}

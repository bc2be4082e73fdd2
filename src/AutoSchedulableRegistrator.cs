/*
 * Collects ISchedulable components on this object, or also on its children, and registers itself
 * with Scheduler as one entry that passes each Tick on to all of them. Start fills the list and
 * registers. After that, enable and disable register and unregister, and IsRegistered keeps
 * Scheduler from being handed it twice.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AutoSchedulableRegistrator : MonoBehaviour, ISchedulable
{
    [SerializeField] private bool registerChilds;
    [SerializeField] private SchedulePriority _priority = SchedulePriority.Dynamic;
    private List<ISchedulable> _schedulables = new List<ISchedulable>();

    public SchedulePriority Priority { get => _priority;}
    public bool IsRegistered { get; private set; }

    public void Tick(float deltaTime)
    {
        for (int i = 0; i < _schedulables.Count; i++)
            _schedulables[i].Tick(deltaTime);
    }
    /// <summary>
    /// On the first enable the list is still empty, so nothing registers until Start. Later enables
    /// re-register the filled list.
    /// </summary>
    void OnEnable()
    {
        Register();
    }
    private void OnDisable()
    {
        Unregister();
        
    }
    public void Register()
    {
        if (!IsRegistered && (_schedulables != null && _schedulables.Count > 0))
        {
            Scheduler.Register(this);
            IsRegistered = true;
        }
    }

    public void Unregister()
    {
        if (IsRegistered)
        {
            Scheduler.Unregister(this);
            IsRegistered = false;
        }
    }

    public void AutoRegister()
    {
        if (registerChilds)
            GetComponentsInChildren(_schedulables);
        else
            GetComponents(_schedulables);
        // Drops itself so that its own Tick does not call itself.
        _schedulables.Remove(this);
        Register();
    }

    private void Start()
    {
        AutoRegister();
    }

    void OnDestroy()
    {
        _schedulables.Clear();
    }
    
    Transform ISchedulable.transform => transform;
}

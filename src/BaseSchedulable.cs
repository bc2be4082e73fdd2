/*
 * Base for components ticked by Scheduler: enabling registers, disabling unregisters, and
 * subclasses override Tick to do their work.
 */
using UnityEngine;

public class BaseSchedulable : MonoBehaviour, ISchedulable
{
    [SerializeField] protected SchedulePriority _priority;
    public virtual void Tick(float deltaTime) { }

    public SchedulePriority Priority { get => _priority; }

    void OnEnable()
    {
        Scheduler.Register(this);
    }
    
    void OnDisable()
    {
        Scheduler.Unregister(this);
    }

    Transform ISchedulable.transform => transform;
}

/*
 * Strategies the Scheduler uses to tick its entries each frame. The base class ticks the
 * every-frame list and works out each entry's delta time. TimeBudgetStrategy splits a per-frame
 * millisecond budget across the High, Normal and Low queues, measured by a Stopwatch that Begin
 * starts and End resets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

public abstract class BaseUpdateStrategy : ScriptableObject
{
    public abstract void Tick(SchedulableCollection objects);

    public virtual void Begin() {}
    public virtual void End() {}

    public void TickUnrestricted(List<Scheduler.Info> objects) {
        // The index advances only when nothing was removed, because RemoveAt shifts the next entry
        // into slot i.
        for (int i = 0; i < objects.Count; )
        {
            var obj = objects[i];
            if (obj.IsToRemove(QueueFlag.Unrestricted))
            {
                objects.RemoveAt(i);
                obj.ClearRemoveFlag(QueueFlag.Unrestricted);
            }
            else
            {
                TickObject(obj);
                i++;
            }
        }
    }

    protected void TickObject(Scheduler.Info info)
    {
        float deltaTime = 0;
        // A tickTime of 0 means never ticked, so the first tick gets 0. An entry ticked at 10.0
        // and now at 10.25 gets 0.25.
        if (info.tickTime > 0)
            deltaTime = Time.time - info.tickTime;
        info.obj.Tick(deltaTime);
        info.tickTime = Time.time;
    }
}

[CreateAssetMenu]
public class TimeBudgetStrategy : BaseUpdateStrategy
{
    [Tooltip("Time buget for update per frame in milliseconds")]
    [Range(1, 35)]
    public float budget = 5.0f;
    [Tooltip("Is time limit include high priority objects?")]   
    public bool limitHighPriority = true;

    private byte _processingId = 0;
    private Stopwatch _timer = new Stopwatch();

    public override void Begin()
    {
        base.Begin();
        // A new id per frame lets each queue's Take stop after visiting each entry once in this
        // frame.
        _processingId++;
        _timer.Start();
    }
    public override void End()
    {
        base.End();
        _timer.Reset();
    }

    public override void Tick(SchedulableCollection objects)
    {
        // milliseconds
        var elapsed = (float) _timer.Elapsed.TotalMilliseconds;

        // With budget 5 and 0.2 ms already used, High gets 2.4 ms. Normal then gets 30% of that,
        // 0.72 ms, or 1.5 ms if limitHighPriority is off. Low gets whatever remains of the 5 ms.
        float timeLimit = budget - elapsed;
        timeLimit *= 0.5f;
        var target = objects.Acquire(SchedulePriority.High);
        UpdateList(target, timeLimit, ref elapsed);

        //if high object processing doest not balanced by low priority objects
        if (!limitHighPriority)
        {
            //process mid objects
            timeLimit = budget;
        }
        timeLimit *= 0.3f;
        target = objects.Acquire(SchedulePriority.Normal);
        UpdateList(target, timeLimit, ref elapsed);


        //process low objects
        timeLimit = budget - elapsed;
        target = objects.Acquire(SchedulePriority.Low);
        UpdateList(target, timeLimit, ref elapsed);

    }

    /// <summary>
    /// Ticks at least one entry if Take yields one, even when the budget is already spent. It stops
    /// once elapsed passes the limit or the queue's pass is complete.
    /// </summary>
    private void UpdateList(SchedulableList objs, float budget, ref float elapsed)
    {   
        var limit = elapsed + budget;
        do
        {
            var obj = objs.Take(_processingId);
            if (obj == null)
                return;
            TickObject(obj);
            elapsed = (float)_timer.Elapsed.TotalMilliseconds;
        }
        while (elapsed <= limit);
    }
}

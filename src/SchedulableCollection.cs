/*
 * Holds one rotating queue of scheduler entries per QueueId. Entries are not removed directly:
 * Take skips and drops any whose remove flag for that queue is set. It marks each entry it returns
 * with a processing id, so one pass stops after visiting every entry once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SchedulableList: Queue<Scheduler.Info>
{
    QueueFlag _queueFlag;
    QueueId _queueId;
    public SchedulableList(QueueId queue)
    {
        _queueId = queue;
        _queueFlag = queue.GetFlag();
    }

    public Scheduler.Info Take(byte processingId)
    {
        Scheduler.Info info;
        do
        {
            // Null means the queue is empty or the head already carries this id, so the pass has
            // come full circle.
            if (Count == 0)
                return null;
            if (Peek().IsProcessed(_queueId, processingId))
                return null;
            info = Dequeue();
        }
        while (info.IsToRemove(_queueFlag));
        info.SetProcessed(_queueId, processingId);
        Enqueue(info);
        return info;
    }
    
}

public class SchedulableCollection
{
    private SchedulableList[] _objects;
    public SchedulableCollection()
    {
        _objects = new SchedulableList[(int)QueueId.Count];
        for (int i = 0; i < _objects.Length; i++)
            _objects[i] = new SchedulableList((QueueId)i);
    }

    public void Add(Scheduler.Info info)
    {
        // Idle entries go into no queue, so they are never ticked from here.
        if (info.priority != SchedulePriority.Idle)
            _objects[(int)info.priority].Enqueue(info);
    }

    public void Clear()
    {
        foreach(var l in _objects)
            l.Clear();
    }

    public int GetCount(SchedulePriority priority)
    {
        return _objects[(int)priority].Count;
    }

    public SchedulableList Acquire(SchedulePriority priority)
    {
        return _objects[(int)priority];
    }
}

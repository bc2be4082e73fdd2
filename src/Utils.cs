/*
 * Extension methods that turn a priority or a queue id into its QueueFlag bit, used to set and
 * test remove flags. Values without a case, such as Dynamic, map to None.
 */
using UnityEngine;

public static class Utils
{
    public static QueueFlag GetQueueFlag(this SchedulePriority priority)
    {
        switch (priority)
        {
            case SchedulePriority.Idle: return QueueFlag.Idle;
            case SchedulePriority.Low: return QueueFlag.Low;
            case SchedulePriority.Normal: return QueueFlag.Normal;
            case SchedulePriority.High: return QueueFlag.High;
            case SchedulePriority.Unrestricted: return QueueFlag.Unrestricted;
            default: return QueueFlag.None;
        }
    }

    public static QueueFlag GetFlag(this QueueId queue)
    {
        switch (queue)
        {
            case QueueId.Idle: return QueueFlag.Idle;
            case QueueId.Low: return QueueFlag.Low;
            case QueueId.Normal: return QueueFlag.Normal;
            case QueueId.High: return QueueFlag.High;
            case QueueId.Unrestricted: return QueueFlag.Unrestricted;
            // Only queue ids have a Balancing flag; no priority maps to it.
            case QueueId.Balancing: return QueueFlag.Balancing;
            default: return QueueFlag.None;
        }
    }
}

/*
 * Asset that maps an entry's distance to the target onto a priority and hands it to
 * Scheduler.SetPriority.
 */
using UnityEngine;

[CreateAssetMenu]
public class PriorityBalancer : ScriptableObject {

    public bool farIsIdle = false;
    public float highRange = 100f;
    public float normalRange = 200f;
    public float lowRange = 400f;

    public virtual void UpdatePriority(Scheduler.Info item, Vector3 targetPosition, Scheduler scheduler)
    {
        var distance = Vector3.Distance(item.obj.transform.position, targetPosition);
        
        SchedulePriority newPriority;
        if (distance < highRange)
        {
            newPriority = SchedulePriority.High;
        }
        else if (distance < normalRange)
        {
            newPriority = SchedulePriority.Normal;
        }
        else
        {  
            // Beyond normalRange the entry is Low, or Idle only when farIsIdle is set and distance
            // exceeds lowRange. With the defaults, 450 gives Idle and exactly 400 stays Low.
            newPriority = (farIsIdle && distance > lowRange) ? SchedulePriority.Idle : SchedulePriority.Low;
        }
        scheduler.SetPriority(item, newPriority);
    }
}

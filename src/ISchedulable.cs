using UnityEngine;

/// <summary>
/// Interface for schedulable objects.
/// </summary>
public interface ISchedulable {
  // The priority of the task.
  SchedulePriority Priority { get; }

  // The transform of the task.
  Transform transform { get; }

  // Run the task.
  void Tick(float deltaTime);
}

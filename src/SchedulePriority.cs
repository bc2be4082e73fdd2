/// Enumerates possible schedule settings.
///
public enum SchedulePriority {
  Idle,
  Low,
  Normal,
  High,
  Count,
  Unrestricted,
  Dynamic,
}

using System;

/// <summary>
/// Shared enumerations: Bezier control-point modes, the game mode that XPlayer and XFish check for
/// Predator, controller connection, API status and battery states, which use Error = -1, and the
/// scheduler's queue ids, spline walker modes and spawn heights.
/// </summary>
public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}
public enum GameMode
{
    Predator,
    Free
}
public enum GvrConnectionState
{
    Error = -1,
    Disconnected,
    Scanning,
    Connecting,
    Connected,
}
public enum GvrControllerApiStatus
{
    Error = -1,
    Ok,
    Unsupported,
    NotAuthorized,
    Unavailable,
    ApiServiceObsolete,
    ApiClientObsolete,
    ApiMalfunction
}
public enum GvrControllerBatteryLevel
{
    Error = -1,
    Unknown,
    CriticalLow,
    Low,
    Medium,
    AlmostFull,
    Full
}

/// Enumerates queue identifiers.
///
[Flags]
public enum QueueId {
  Idle,
  Low,
  Normal,
  High,
  Unrestricted,
  Balancing,
  Count,
}

public enum SplineWalkerMode {
	Once,
	Loop,
	PingPong
}

public enum SpawnHeight {
	Top,
	Middle,
	Bottom,
	Full
}

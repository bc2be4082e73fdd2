using System;
using UnityEngine;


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

/*
 * Bitflag set with one bit per QueueId, so queues can be combined and tested bitwise, and All sets
 * every listed bit.
 */
using System;
using UnityEngine;

/// Enumerates queue bitflags.
[Flags]
public enum QueueFlag {
  None = 0,
  Idle = 1 << (int)QueueId.Idle,
  Low = 1 << (int)QueueId.Low,
  Normal = 1 << (int)QueueId.Normal,
  High = 1 << (int)QueueId.High,
  Unrestricted = 1 << (int)QueueId.Unrestricted,
  Balancing = 1 << (int)QueueId.Balancing,
  All = Idle | Low | Normal | High | Unrestricted | Balancing,
}

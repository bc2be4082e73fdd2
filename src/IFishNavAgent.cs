/*
 * Contract for a fish movement agent: steer or shift toward a target, stop, and raise OnStoped.
 */
using System;
using UnityEngine;

public interface IFishNavAgent
{
    event Action OnStoped;

    float MoveTo(Vector3 target, float turnSpeed, float moveSpeed);
    void ShiftTo(Vector3 target, float moveSpeed);
    /// <summary>
    /// Прервать выполнение движения
    /// </summary>
    void Stop();
}

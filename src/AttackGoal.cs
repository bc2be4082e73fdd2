/*
 * A fish-AI goal that chases a target given by Init for a random 1–3 seconds, with Init needed
 * before the first Tick. Each Tick steers the owner's agent toward the target and reports danger
 * at the owner's position and size. Once the duration has elapsed, the goal interrupts itself and
 * returns 1.
 */
using UnityEngine;
using System;

[Serializable]
public class AttackGoal : Goal
{
    public float delayMin = 0.1f;
    public float delayMax = 0.3f;
    

    public float moveSpeed = 2.0f;
    public float turnSpeed = 2.0f;

    public float durationMin = 1.0f;
    public float durationMax = 3.0f;

    IWorldObject _target;
    float _startAt;
    float _duration;

    public override void Start(BaseFishAI owner, Action onInterrupted)
    {
        base.Start(owner, onInterrupted);
        _startAt = Time.time;
        _duration = UnityEngine.Random.Range(durationMin, durationMax);
    }

    public void Init(IWorldObject target)
    {
        _target = target;
    }

    public override float Tick(float elapsedTime)
    {
        // if duration went out
        if (Time.time - _startAt >= _duration)
        {
            Interrupt();
            return 1;
        }
        else
        {
            float res = Owner.agent.MoveTo(_target.Position, turnSpeed, moveSpeed);
            BaseFishAI.OnDanger(Owner.Position, Owner.Size);

            // Returns the smaller of the agent's MoveTo result and a random value between delayMin
            // and delayMax.
            return Mathf.Min(res, UnityEngine.Random.Range(delayMin, delayMax));
        }
    }
}

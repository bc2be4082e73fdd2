/*
 * Checks the Scheduler, which calls Tick on registered ISchedulable objects within a per-frame
 * time budget from TimeBudgetStrategy. An optional PriorityBalancer can assign priorities by
 * distance to a target. Tally counts its ticks and can sleep to use up the budget. Sharks register
 * themselves, and tallies are registered explicitly. Report reads the scheduler's per-priority
 * counts from BuildReport.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each Tick adds one; sleepMs makes a tick cost real time, so the budget runs out after a
/// predictable number of calls.
/// </summary>
public class Tally : MonoBehaviour, ISchedulable
{
    public SchedulePriority priority;
    public int ticks, sleepMs;
    public SchedulePriority Priority { get { return priority; } }
    public void Tick(float deltaTime) { ticks++; if (sleepMs > 0) Thread.Sleep(sleepMs); }
}

public class SchedulerTests
{
    public SchedulerTests() { Reset(); }

    internal static void Reset()
    {
        UnityHost.Reset();
        Object.DestroyImmediate(new GameObject().AddComponent<Scheduler>().gameObject);
    }

    static void Set(object o, string field, object value) { DebugMenuTests.Set(o, field, value); }

    /// <summary>
    /// The target defaults to the scheduler's own transform when none is given. The balancer may
    /// stay null.
    /// </summary>
    internal static Scheduler NewScheduler(float budget = 5f, PriorityBalancer balancer = null, Transform target = null)
    {
        var s = new GameObject("Scheduler").AddComponent<Scheduler>();
        var strategy = ScriptableObject.CreateInstance<TimeBudgetStrategy>();
        strategy.budget = budget;
        Set(s, "_strategy", strategy);
        Set(s, "_balancer", balancer);
        s.SetTarget(target ?? s.transform);
        return s;
    }

    static Tally Add(SchedulePriority priority, Vector3 pos = default(Vector3), Transform parent = null)
    {
        var t = new GameObject("Tally").AddComponent<Tally>();
        t.priority = priority;
        t.transform.SetParent(parent, false);
        t.transform.position = pos;
        return t;
    }

    static Shark NewShark(SchedulePriority priority)
    {
        // Priority and a destination at z = 100 are set while the object is inactive, and only
        // then is it activated.
        var go = new GameObject("Shark");
        go.SetActive(false);
        var shark = go.AddComponent<Shark>();
        Set(shark, "_priority", priority);
        shark.MoveTo(new Vector3(0, 0, 100));
        go.SetActive(true);
        return shark;
    }

    static string Report()
    {
        var report = new StringBuilder();
        Scheduler.Instance.BuildReport(report);
        return report.ToString();
    }

    [Fact]
    public void J6_SchedulerTicksWhatRegistersBeforeAndAfterItWakes()
    {
        Shark early = null, late = null;
        UnityHost.Build(() =>
        {
            // The early shark exists before the scheduler and the late one after it. Both cover
            // 3.7–4 units in 2 s, so both are ticked. A shark added at runtime covers about half
            // that in the remaining second.
            early = NewShark(SchedulePriority.Normal);
            NewScheduler();
            late = NewShark(SchedulePriority.High);
        });
        UnityHost.Run(1f);
        var runtime = NewShark(SchedulePriority.Low);
        UnityHost.Run(1f);
        Assert.InRange(early.transform.position.z, 3.7f, 4f);
        Assert.InRange(late.transform.position.z, 3.7f, 4f);
        Assert.InRange(runtime.transform.position.z, 1.7f, 2f);
        Assert.StartsWith("Total: 3", Report());
    }

    [Fact]
    public void PrioritiesShareTheFrameBudget()
    {
        Tally high = null, free = null, idle = null;
        Tally[] low = null;
        UnityHost.Build(() =>
        {
            NewScheduler(5f);
            high = Add(SchedulePriority.High);
            free = Add(SchedulePriority.Unrestricted);
            idle = Add(SchedulePriority.Idle);
            low = Enumerable.Range(0, 20).Select(i => Add(SchedulePriority.Low)).ToArray();
            foreach (var t in low) t.sleepMs = 1;
            foreach (var t in new[] { high, free, idle }.Concat(low)) Scheduler.Register(t);
        });
        UnityHost.Frame();
        // Twenty Low tallies each sleep 1 ms against a 5 ms budget, so a single frame ticks
        // between 1 and 10 of them.
        Assert.InRange(low.Sum(t => t.ticks), 1, 10);
        UnityHost.Run(2f);
        // High and Unrestricted tick on every frame: 61 is the single Frame plus every frame of
        // Run(2f). Idle is never ticked.
        Assert.Equal(61, high.ticks);
        Assert.Equal(61, free.ticks);
        Assert.Equal(0, idle.ticks);
        Assert.All(low, t => Assert.InRange(t.ticks, 1, 30));
    }

    [Fact]
    public void BalancerSetsPrioritiesByDistanceToTheTarget()
    {
        var balancer = ScriptableObject.CreateInstance<PriorityBalancer>();
        // With farIsIdle set, the tally 500 units away is expected to get no ticks. Those at 50,
        // 150 and 300 become High, Normal and Low.
        balancer.farIsIdle = true;
        Transform player = null;
        Tally[] t = null;
        UnityHost.Build(() =>
        {
            player = new GameObject("Player").transform;
            NewScheduler(5f, balancer, player);
            t = new[] { 50, 150, 300, 500 }.Select(x => Add(SchedulePriority.Dynamic, new Vector3(x, 0, 0))).ToArray();
            foreach (var item in t) Scheduler.Register(item);
        });
        UnityHost.Run(1.5f);
        var report = Report();
        Assert.Contains("High: 1", report);
        Assert.Contains("Normal: 1", report);
        Assert.Contains("Low: 1", report);
        int far = t[3].ticks;
        UnityHost.Run(0.5f);
        Assert.Equal(far, t[3].ticks);

        // Moving the player to x = 500 swaps the roles: the far tally ticks again and the one at
        // 50 stops.
        player.position = new Vector3(500, 0, 0);
        UnityHost.Run(0.5f);
        Assert.True(t[3].ticks > far);
        int near = t[0].ticks;
        UnityHost.Run(0.5f);
        Assert.Equal(near, t[0].ticks);
    }

    [Fact]
    public void PriorityChangedAwayAndBackKeepsOneQueueEntry()
    {
        Tally a = null, b = null;
        UnityHost.Build(() =>
        {
            NewScheduler();
            a = Add(SchedulePriority.High);
            b = Add(SchedulePriority.High);
            Scheduler.Register(a);
            Scheduler.Register(b);
        });
        UnityHost.Frame();
        // Reads the private _mapping entry for a by reflection, since SetPriority takes the
        // scheduler's Info record.
        var info = ((Dictionary<ISchedulable, Scheduler.Info>)typeof(Scheduler).GetField("_mapping", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scheduler.Instance))[a];
        Scheduler.Instance.SetPriority(info, SchedulePriority.Low);
        Scheduler.Instance.SetPriority(info, SchedulePriority.High);
        UnityHost.Run(1f);
        // Switching to Low and straight back to High between frames must not queue a twice; equal
        // tick counts with b show it holds a single entry.
        Assert.Equal(a.ticks, b.ticks);
    }

    [Fact]
    public void RemovedObjectsStopTickingAndLeaveTheReport()
    {
        Shark shark = null;
        Tally free = null;
        UnityHost.Build(() =>
        {
            NewScheduler();
            shark = NewShark(SchedulePriority.Normal);
            free = Add(SchedulePriority.Unrestricted);
            Scheduler.Register(free);
        });
        UnityHost.Run(0.5f);
        Assert.Contains("Total: 2", Report());
        Assert.Contains("Unrestricted: 1", Report());

        shark.gameObject.SetActive(false);
        // Unregistering the same object twice is tolerated.
        Scheduler.Unregister(free);
        Scheduler.Unregister(free);
        UnityHost.Frame();
        var z = shark.transform.position.z;
        int ticks = free.ticks;
        UnityHost.Run(0.5f);
        Assert.Equal(z, shark.transform.position.z);
        Assert.Equal(ticks, free.ticks);
        // A deactivated shark leaves the report and stops moving. Reactivating it resumes
        // movement, so activation drives registration.
        Assert.Contains("Total: 0", Report());
        Assert.Contains("Normal: 0", Report());
        Assert.Contains("Unrestricted: 0", Report());

        shark.gameObject.SetActive(true);
        UnityHost.Run(0.5f);
        Assert.True(shark.transform.position.z > z);
    }

    [Fact]
    public void AutoRegistratorTicksItsOwnOrItsChildrensSchedulables()
    {
        AutoSchedulableRegistrator own = null, childs = null, empty = null;
        Tally mine = null, skipped = null, a = null, b = null;
        UnityHost.Build(() =>
        {
            NewScheduler();
            own = new GameObject("Own").AddComponent<AutoSchedulableRegistrator>();
            mine = own.gameObject.AddComponent<Tally>();
            skipped = Add(SchedulePriority.Low, Vector3.zero, own.transform);
            childs = new GameObject("Childs").AddComponent<AutoSchedulableRegistrator>();
            // registerChilds also picks up nested children: b is a grandchild. Without it, the Own
            // registrator ticks only the Tally on its own object and skips its child.
            Set(childs, "registerChilds", true);
            a = Add(SchedulePriority.Low, Vector3.zero, childs.transform);
            b = Add(SchedulePriority.Low, Vector3.zero, a.transform);
            empty = new GameObject("Empty").AddComponent<AutoSchedulableRegistrator>();
        });
        UnityHost.Run(1f);
        Assert.True(mine.ticks > 20 && a.ticks > 20 && b.ticks > 20);
        Assert.Equal(0, skipped.ticks);
        // A registrator with no schedulable to manage does not register. The report shows two
        // entries even though three tallies tick.
        Assert.False(empty.IsRegistered);
        Assert.Contains("Total: 2", Report());

        // Deactivating the registrator's object stops its children ticking, and reactivating
        // resumes them.
        childs.gameObject.SetActive(false);
        int ticks = a.ticks;
        UnityHost.Run(0.5f);
        Assert.Equal(ticks, a.ticks);
        childs.gameObject.SetActive(true);
        UnityHost.Run(0.5f);
        Assert.True(a.ticks > ticks);
    }
}

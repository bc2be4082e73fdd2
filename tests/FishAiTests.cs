using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class FishAiTests
{
    static readonly Vector3 Far = new Vector3(1000, 0, 1000);

    public FishAiTests() { SchedulerTests.Reset(); }

    static void World()
    {
        SchedulerTests.NewScheduler(35f);
        new GameObject("Grid").AddComponent<WorldGrid>();
    }

    static BaseFishAI Fish(Vector3 pos, float scale = 1f, bool still = false, Vector3? facing = null)
    {
        var go = new GameObject("Fish") { layer = 2 };
        go.transform.position = pos;
        go.transform.localScale = Vector3.one * scale;
        go.transform.rotation = Quaternion.LookRotation(facing ?? Vector3.forward);
        go.AddComponent<SphereCollider>().isTrigger = true;
        var agent = go.AddComponent<FishNavAgent>();
        agent.speed = 2;
        agent.rotateSpeed = 180;
        agent.speedScale = 0;
        var ai = go.AddComponent<BaseFishAI>();
        if (still) ai.idle.moveSpeed = ai.idle.turnSpeed = 0f;
        return ai;
    }

    [Fact]
    public void J5_FishFleesAwayFromDanger()
    {
        var start = new Vector3(500, 0, 500);
        var danger = start - new Vector3(7, 0, 7);
        BaseFishAI fish = null;
        UnityHost.Build(() =>
        {
            World();
            fish = Fish(start, facing: start - danger);
            fish.fear.delayMin = fish.fear.delayMax = 3f;
        });
        UnityHost.Run(0.2f);
        BaseFishAI.OnDanger(danger, 3f);
        UnityHost.Run(2f);
        Assert.Equal("FearGoal", fish.curGoal);
        var pos = fish.transform.position;
        Assert.True(Vector3.Distance(pos, danger) > Vector3.Distance(start, danger) + 2f, "fish did not flee: " + pos);
        Assert.True(pos.magnitude > start.magnitude + 1f, "fish swam towards the world origin: " + pos);
    }

    [Fact]
    public void DangerFrightensOnlySmallerFishInRange()
    {
        BaseFishAI small = null, big = null, away = null;
        UnityHost.Build(() =>
        {
            World();
            small = Fish(Far + new Vector3(3, 0, 0), still: true);
            big = Fish(Far - new Vector3(3, 0, 0), 3f, true);
            away = Fish(Far + new Vector3(0, 0, 20), still: true);
        });
        UnityHost.Run(0.2f);
        BaseFishAI.OnDanger(Far, 2f);
        Assert.Equal("FearGoal", small.curGoal);
        Assert.Equal("IdleGoal", big.curGoal);
        Assert.Equal("IdleGoal", away.curGoal);
        UnityHost.Run(1.5f);
        Assert.Equal("IdleGoal", small.curGoal);
    }

    [Fact]
    public void IdleWandersAroundItsOwnOrigin()
    {
        BaseFishAI fish = null;
        UnityHost.Build(() => { World(); fish = Fish(Far); });
        float moved = 0f;
        for (int i = 0; i < 20; i++)
        {
            UnityHost.Run(1f);
            var d = fish.transform.position - Far;
            Assert.True(Mathf.Abs(d.x) < 55f && Mathf.Abs(d.y) < 15f && Mathf.Abs(d.z) < 55f, "left its area: " + d);
            moved = Mathf.Max(moved, d.magnitude);
        }
        Assert.True(moved > 5f);
        Assert.Equal("IdleGoal", fish.curGoal);
    }

    [Fact]
    public void SeededFishRepeatTheirPackPath()
    {
        var starts = new[] { Far, Far + new Vector3(0, 0, 200), Far + new Vector3(0, 0, 400) };
        BaseFishAI[] fish = null;
        SpawnController spawner = null;
        UnityHost.Build(() =>
        {
            World();
            fish = starts.Select(p => Fish(p)).ToArray();
            fish[0].SetSeed(7);
            fish[2].SetSeed(8);
            var template = fish[1].gameObject.AddComponent<XFish>();
            template.minScale = template.maxScale = 1f;
            UnityHost.AsPrefab(template.gameObject);
            spawner = new GameObject("Spawner").AddComponent<SpawnController>();
            spawner.config = ScriptableObject.CreateInstance<SpawnConfig>();
            spawner.config.spawnables = new[] { new SpawnInfo { templates = new Poolable[] { template } } };
            spawner.player = spawner.transform;
            spawner.transform.position = starts[1];
            spawner.Objects.Add(new SpawnController.ObjectInfo { pos = starts[1], packId = 7 });
        });
        UnityHost.Run(5f);
        fish[1] = spawner.Objects[0].obj.GetComponent<BaseFishAI>();
        var moves = fish.Select((f, i) => f.transform.position - starts[i]).ToArray();
        Assert.True(moves[0].magnitude > 3f);
        Assert.True(Vector3.Distance(moves[0], moves[1]) < 0.3f, moves[0] + " vs " + moves[1]);
        Assert.True(Vector3.Distance(moves[0], moves[2]) > 2f);
    }

    [Fact]
    public void SplineFishFollowsItsSplineAndNeverAttacks()
    {
        BaseFishAI fish = null, prey = null;
        UnityHost.Build(() =>
        {
            World();
            var spline = new GameObject("Spline").AddComponent<BezierSpline>();
            spline.points = new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0) };
            fish = Fish(Far, 2f, facing: Vector3.right);
            fish.idle.spline = spline;
            fish.idle.attackInterval = 0.5f;
            prey = Fish(Far + new Vector3(3, 0, 0), 0.5f, true);
        });
        UnityHost.Run(5f);
        var d = fish.transform.position - Far;
        Assert.True(d.x > 5f && Mathf.Abs(d.y) < 1f && Mathf.Abs(d.z) < 1f, "off the spline: " + d);
        Assert.Equal("IdleGoal", fish.curGoal);
        Assert.Equal("IdleGoal", prey.curGoal);
    }

    [Fact]
    public void IdleFishAttacksASmallerFishAheadOnly()
    {
        BaseFishAI hunter = null, prey = null, small = null, big = null;
        UnityHost.Build(() =>
        {
            World();
            hunter = Fish(Far, 2f, true);
            prey = Fish(Far + new Vector3(0, 0, 3), 1f, true);
            small = Fish(Far + new Vector3(0, 0, 200), 1f, true);
            big = Fish(Far + new Vector3(0, 0, 203), 2f, true);
            hunter.attack.durationMin = 2f;
        });
        UnityHost.Run(2.5f);
        Assert.Equal("AttackGoal", hunter.curGoal);
        Assert.Equal("FearGoal", prey.curGoal);
        Assert.Equal("IdleGoal", small.curGoal);
        Assert.Equal("IdleGoal", big.curGoal);
        Assert.True(hunter.transform.position.z > Far.z + 0.5f);
    }

    [Fact]
    public void AgentSteersToItsTargetAndStopsShortOfWalls()
    {
        FishNavAgent open = null, walled = null;
        UnityHost.Build(() =>
        {
            SchedulerTests.NewScheduler(35f);
            open = new GameObject("Open").AddComponent<FishNavAgent>();
            walled = new GameObject("Walled").AddComponent<FishNavAgent>();
            walled.transform.position = new Vector3(0, 0, 100);
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.size = new Vector3(10, 10, 1);
            wall.transform.position = new Vector3(0, 0, 106);
            foreach (var a in new[] { open, walled })
            {
                a.speed = 2;
                a.rotateSpeed = 180;
                a.speedScale = 0;
                a.Setup(new Bounds(Vector3.zero, Vector3.one));
            }
        });
        UnityHost.Frame();
        int stops = 0;
        open.OnStoped += () => stops++;
        var target = new Vector3(10, 0, 0);
        Assert.Equal(5f, open.MoveTo(target, 1, 1), 3);
        UnityHost.Run(1f);
        Assert.True(open.transform.forward.x > 0.9f);
        UnityHost.Run(5f);
        Assert.Equal(1, stops);
        Assert.True(Vector3.Distance(open.transform.position, target) < 2f, "stopped at " + open.transform.position);

        Assert.Equal(2f, walled.MoveTo(new Vector3(0, 0, 130), 1, 1), 3);
        UnityHost.Run(3f);
        Assert.InRange(walled.transform.position.z, 103f, 104.5f);
        walled.OnStoped += () => stops++;
        Assert.Equal(0f, walled.MoveTo(new Vector3(0, 0, 130), 1, 1));
        UnityHost.Frame();
        Assert.Equal(2, stops);
    }

    [Fact]
    public void GridTracksFishAndAnswersRangeQueries()
    {
        BaseFishAI a = null, b = null, c = null;
        UnityHost.Build(() =>
        {
            World();
            a = Fish(new Vector3(1049, 0, 1000), still: true);
            b = Fish(new Vector3(1051, 0, 1000), still: true);
            c = Fish(new Vector3(1060, 0, 1000), still: true);
        });
        UnityHost.Run(0.2f);
        var found = new List<IWorldObject>();
        WorldGrid.Instance.GetClosest(new Vector3(1050, 0, 1000), 3f, found);
        Assert.Equal(new IWorldObject[] { a, b }, found.OrderBy(f => f.Position.x));
        var report = new StringBuilder();
        WorldGrid.Instance.Report(report);
        Assert.StartsWith("WorldGrid: 3 objects", report.ToString());

        b.gameObject.SetActive(false);
        WorldGrid.Instance.GetClosest(new Vector3(1050, 0, 1000), 3f, found);
        Assert.Equal(new IWorldObject[] { a }, found);

        b.gameObject.SetActive(true);
        UnityHost.Run(1.2f);
        WorldGrid.Instance.GetClosest(new Vector3(1050, 0, 1000), 3f, found);
        Assert.Equal(2, found.Count);
    }
}

/*
 * Exercises SpawnController streaming pooled fish in and out around the player. Spots in Objects
 * alternate between a Tuna and a Cod template, and spawns arrive one per frame. Spots beyond a
 * radius stay empty. Despawned or killed fish are deactivated and later reused as the same
 * instance. Each test resets the host, then advances it by frames or seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnTests
{
    public SpawnTests() { UnityHost.Reset(); }

    static Poolable Prefab(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<Animation>();
        var fish = go.AddComponent<XFish>();
        UnityHost.AsPrefab(go);
        return fish;
    }

    /// <summary>
    /// Spawn index i % 2 gives even spots the Tuna template and odd spots the Cod one.
    /// </summary>
    static SpawnController Stream(params Vector3[] spots)
    {
        SpawnController c = null;
        UnityHost.Build(() =>
        {
            var config = ScriptableObject.CreateInstance<SpawnConfig>();
            config.spawnables = new[] { new SpawnInfo { templates = new[] { Prefab("Tuna") } }, new SpawnInfo { templates = new[] { Prefab("Cod") } } };
            c = new GameObject("Spawner").AddComponent<SpawnController>();
            c.config = config;
            c.player = new GameObject("Player").transform;
            for (int i = 0; i < spots.Length; i++)
            {
                c.Objects.Add(new SpawnController.ObjectInfo { pos = spots[i], spawnIndex = i % 2 });
            }
        });
        return c;
    }

    [Fact]
    public void J4_FishStreamInAndOut()
    {
        var c = Stream(new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, 300));
        // The first frame only starts spawning; each later frame adds one fish.
        UnityHost.Frame();
        Assert.True(c.IsSpawning);
        Assert.Equal(0, c.AliveCount);
        UnityHost.Frame();
        Assert.Equal(1, c.AliveCount);
        UnityHost.Frame();
        Assert.Equal(2, c.AliveCount);
        var fish = c.Objects.Select(o => o.obj).ToArray();
        Assert.Equal("Tuna(Clone)", fish[0].name);
        Assert.Equal("Cod(Clone)", fish[1].name);
        Assert.Equal(new Vector3(0, 0, 20), fish[1].transform.position);
        // The spot at z 300 lies outside the spawn radius, so no fish is made for it.
        Assert.Null(fish[2]);

        c.player.position = new Vector3(0, 0, 1000);
        UnityHost.Run(1.5f);
        Assert.Equal(0, c.AliveCount);
        Assert.False(fish[0].gameObject.activeSelf);

        c.player.position = Vector3.zero;
        UnityHost.Run(1.5f);
        Assert.Equal(2, c.AliveCount);
        // Returning brings back the very same instance, reactivated rather than instantiated
        // again.
        Assert.Same(fish[0], c.Objects[0].obj);
        Assert.True(fish[0].gameObject.activeSelf);
    }

    [Fact]
    public void KilledFishStayDeadUntilRevived()
    {
        var c = Stream(new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        UnityHost.Run(0.2f);
        var fish = c.Objects[0].obj;
        c.Kill(fish);
        Assert.False(fish.gameObject.activeSelf);
        Assert.Equal(1, c.AliveCount);

        UnityHost.Run(2.5f);
        // A killed fish is not respawned when its slot clears; only ReviveDead lets it come back.
        Assert.Null(c.Objects[0].obj);
        Assert.Equal(1, c.AliveCount);

        c.ReviveDead();
        UnityHost.Run(1.5f);
        Assert.Equal(2, c.AliveCount);
        Assert.Same(fish, c.Objects[0].obj);
    }

    [Fact]
    public void RadiiLeaveABandAndASwimmerIsJudgedWhereItIs()
    {
        var c = Stream(new Vector3(0, 0, 90), new Vector3(0, 0, 210));
        UnityHost.Run(0.2f);
        Assert.Equal(1, c.AliveCount);

        c.player.position = new Vector3(0, 0, -30);
        UnityHost.Run(1.5f);
        // At 120 away the fish from spot 90 stays alive, so the despawn radius reaches at least
        // 120.
        Assert.NotNull(c.Objects[0].obj);
        c.player.position = new Vector3(0, 0, 100);
        UnityHost.Run(1.5f);
        // Spot 210 is 110 away and still empty, so the spawn radius lies between 90 and 110.
        Assert.Null(c.Objects[1].obj);

        var fish = c.Objects[0].obj;
        // Moving the fish 200 from the player despawns it by its own position, not its spot, and
        // it later respawns at the stored spot 90.
        fish.transform.position = new Vector3(0, 0, 300);
        UnityHost.Run(1.1f);
        Assert.False(fish.gameObject.activeSelf);
        UnityHost.Run(1.1f);
        Assert.Same(fish, c.Objects[0].obj);
        Assert.Equal(new Vector3(0, 0, 90), fish.transform.position);
    }

    [Fact]
    public void NoObjectsIsReportedAndNothingSpawns()
    {
        var c = Stream();
        UnityHost.Run(1f);
        Assert.False(c.IsSpawning);
        Assert.Contains(UnityHost.Logs, l => l.Contains("SpawnController objects is null"));
    }
}

/*
 * Checks scenery and gameplay components against a simulated Unity host. Each test creates its
 * objects inside UnityHost.Build, then advances time with Frame or Run, or simulates input with
 * Press. Assertions then check positions, activation, shader globals, render settings or the
 * host's captured logs. Private serialized fields are written by reflection through
 * DebugMenuTests.Set. Small helpers build cameras, positioned transforms, schedulers, plants and
 * spline walkers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GVR.Visual;
using Quarafen.Interface;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SceneryTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. Resetting the
    /// static SunRays flags to true matters because J13_SunRaysFarClipperRotator turns
    /// SunShaftsEnabled off. The pool is cleared so no earlier test's pooled objects carry over.
    /// </summary>
    public SceneryTests()
    {
        UnityHost.Reset();
        SunRays.SunShaftsEnabled = SunRays.DeepsEnabled = true;
        SimplePool.Clear();
    }

    /// <summary>
    /// Writes a field by name, including private serialized ones such as "_strategy", by delegating
    /// to DebugMenuTests.Set.
    /// </summary>
    static void Set(object target, string field, object value) { DebugMenuTests.Set(target, field, value); }

    static Camera MainCamera(Vector3 position)
    {
        // The MainCamera tag is what Unity uses to resolve Camera.main, so components that look up
        // the main camera find this one.
        var cam = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
        cam.transform.position = position;
        return cam;
    }

    static Transform Point(string name, float x, float y, float z)
    {
        var t = new GameObject(name).transform;
        t.position = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Only strategy and target are set; the TimeBudgetStrategy keeps its default budget.
    /// </summary>
    static void NewScheduler(Transform target)
    {
        var scheduler = new GameObject("Scheduler").AddComponent<Scheduler>();
        Set(scheduler, "_strategy", ScriptableObject.CreateInstance<TimeBudgetStrategy>());
        Set(scheduler, "_target", target);
    }

    /// <summary>
    /// Compares by Euclidean distance rather than per component; the message prints both vectors to
    /// help diagnose a failure.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    /// <summary>
    /// The plant sits at (x, 0, 0), so its distance to a player at the origin is x. The body and
    /// renderer are assigned because the test reads velocity and updateWhenOffscreen.
    /// </summary>
    static Plant NewPlant(Transform parent, float x, Transform player)
    {
        var plant = Point("Plant", x, 0, 0);
        plant.SetParent(parent);
        var p = plant.gameObject.AddComponent<Plant>();
        p.player = player;
        p.force = 1f;
        p.body = p.gameObject.AddComponent<Rigidbody>();
        p.renderer = p.gameObject.AddComponent<SkinnedMeshRenderer>();
        return p;
    }

    [Fact]
    public void J13_Plants()
    {
        // The near plant is 3 units from the player and the far one 200. Neither is active after
        // the first frame, and only the near one is active after 1.1 s. Moving the player to x =
        // 200 swaps which plant is active within a second.
        Transform player = null;
        Plant near = null, far = null;
        UnityHost.Build(() =>
        {
            player = Point("Player", 0, 0, 0);
            var plants = new GameObject("Plants", typeof(Plants)).transform;
            near = NewPlant(plants, 3, player);
            far = NewPlant(plants, 200, player);
        });
        UnityHost.Frame();
        Assert.False(near.gameObject.activeSelf);
        UnityHost.Run(1.1f);
        Assert.True(near.gameObject.activeSelf);
        Assert.False(far.gameObject.activeSelf);
        Assert.True(near.renderer.updateWhenOffscreen);
        UnityHost.Run(5f);
        Assert.NotEqual(Vector3.zero, near.body.velocity);
        // The velocity must be non-zero but with y exactly 0, so plant motion stays horizontal.
        Assert.Equal(0f, near.body.velocity.y);
        player.position = new Vector3(200, 0, 0);
        UnityHost.Run(1f);
        Assert.False(near.gameObject.activeSelf);
        Assert.True(far.gameObject.activeSelf);
    }

    static SplineWalker Walker(BezierSpline spline, SplineWalkerMode mode)
    {
        // durationMin equal to durationMax fixes one pass along the spline at exactly 1 s, which
        // makes the positions after Run predictable.
        var w = new GameObject(mode.ToString()).AddComponent<SplineWalker>();
        w.spline = spline;
        w.durationMin = w.durationMax = 1f;
        w.distorsion = 0.001f;
        w.mode = mode;
        return w;
    }

    [Fact]
    public void J13_SplineWalkerAndDecorator()
    {
        // The control points 0, 1, 2, 3 lie evenly on the x axis, so the cubic curve is x = 3t. A
        // walker's position therefore reads its progress directly.
        SplineWalker once = null, loop = null, pingPong = null;
        SplineDecorator decorator = null;
        UnityHost.Build(() =>
        {
            var spline = new GameObject("Spline").AddComponent<BezierSpline>();
            spline.points = new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0) };
            once = Walker(spline, SplineWalkerMode.Once);
            loop = Walker(spline, SplineWalkerMode.Loop);
            pingPong = Walker(spline, SplineWalkerMode.PingPong);
            loop.lookForward = once.lookForward = true;
            // Only the Once walker has distorsion zeroed; the other two keep 0.001, which is far
            // below Near's tolerance.
            once.distorsion = 0f;
            decorator = new GameObject("Corals").AddComponent<SplineDecorator>();
            decorator.spline = spline;
            decorator.frequency = 3;
            decorator.items = new[] { UnityHost.AsPrefab(new GameObject("Coral")).transform };
            decorator.lookForward = true;
        });
        // With frequency 3 the items are placed at t = 0, 0.5 and 1, which is x = 0, 1.5 and 3.
        // The test checks the last two and that item 1 faces along the line.
        Assert.Equal(3, decorator.transform.childCount);
        Near(new Vector3(1.5f, 0, 0), decorator.transform.GetChild(1).position);
        Near(new Vector3(3f, 0, 0), decorator.transform.GetChild(2).position);
        Near(Vector3.right, decorator.transform.GetChild(1).forward);

        UnityHost.Run(1.2f);
        // After 1.2 s with a 1 s duration, Once stops at t = 1 (x = 3). Loop wraps to t = 0.2 (x =
        // 0.6). PingPong is coming back at t = 0.8 (x = 2.4).
        Near(new Vector3(3f, 0, 0), once.transform.position);
        Near(Vector3.right, once.transform.forward);
        Near(new Vector3(0.6f, 0, 0), loop.transform.position);
        Near(new Vector3(2.4f, 0, 0), pingPong.transform.position);
        Near(Vector3.right, loop.transform.forward);
    }

    [Fact]
    public void J13_SunRaysFarClipperRotator()
    {
        Camera cam = null;
        Transform clipper = null, panel = null;
        UnityHost.Build(() =>
        {
            cam = MainCamera(Vector3.zero);
            cam.farClipPlane = 100f;
            cam.transform.rotation = Quaternion.Euler(0, 90, 0);
            var sun = new GameObject("SunRays").AddComponent<SunRays>();
            sun.Scale = 2f;
            sun.DeepFar = 40f;
            clipper = Point("Clip", 0, 0, 0);
            clipper.gameObject.SetActive(false);
            new GameObject("FarClipper").AddComponent<FarClipper>().clipper = clipper;
            panel = Point("Panel", 0, 0, 5);
            panel.gameObject.AddComponent<Rotator>();
        });
        // SunShaftsEnabled is switched off before the first frame, but SUN_RAYS_ON is still
        // expected on; DeepsEnabled stays true from the constructor.
        SunRays.SunShaftsEnabled = false;
        UnityHost.Frame();
        Assert.True(Shader.IsKeywordEnabled("SUN_RAYS_ON"));
        Assert.Equal(2f, Shader.GetGlobalFloat("_Scale"));
        // DeepFar 40 is published as _HalfDeepFar 20, and Scale 2 as _Scale unchanged.
        Assert.Equal(20f, Shader.GetGlobalFloat("_HalfDeepFar"));

        // The clipper starts inactive. FarClipper activates it and scales it uniformly to 196 for
        // a far clip plane of 100.
        Assert.True(clipper.gameObject.activeSelf);
        Assert.Equal(Vector3.one * 196f, clipper.localScale);

        // The panel starts at (0, 0, 5). With the camera yawed 90° (facing +x), it is found 5
        // units along +x. After the camera turns to 180°, its rotation follows within 1° over 2 s.
        Near(new Vector3(5, 0, 0), panel.position);
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        UnityHost.Run(2f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 180, 0), panel.rotation) < 1f);
    }

    [Fact]
    public void J13_LinkPositionMakeChildOfAdvanceForwardAndDie()
    {
        Transform target = null, halo = null, rig = null, hud = null, bubble = null;
        UnityHost.Build(() =>
        {
            target = Point("Player", 10, 0, 0);
            halo = Point("Halo", 10, 2, 0);
            halo.SetParent(target);
            halo.gameObject.AddComponent<LinkPosition>().target = target;
            rig = Point("Rig", 0, 0, 5);
            hud = Point("Hud", 1, 1, 1);
            hud.gameObject.AddComponent<MakeChildOf>().parent = rig;
            bubble = Point("Bubble", 0, 0, 0);
            bubble.rotation = Quaternion.Euler(0, 90, 0);
            var advance = bubble.gameObject.AddComponent<AdvanceForwardAndDie>();
            advance.speed = 3f;
            advance.ttl = 1f;
        });
        UnityHost.Frame();
        // LinkPosition detaches the halo from its parent on start. MakeChildOf reparents the hud
        // under rig while keeping its world position (1, 1, 1).
        Assert.Null(halo.parent);
        Assert.Same(rig, hud.parent);
        Near(new Vector3(1, 1, 1), hud.position);

        target.position = new Vector3(20, 0, 5);
        target.rotation = Quaternion.Euler(0, 90, 0);
        UnityHost.Run(0.5f);
        // The target moves from (10, 0, 0) to (20, 0, 5) and turns 90°. The halo keeps a world
        // offset of (0, 2, 0) that is not rotated with the target, ending at (20, 2, 5).
        Near(new Vector3(20, 2, 5), halo.position);
        Near(new Vector3(0, 0, -1.6f), bubble.position);
        UnityHost.Run(0.6f);
        // At 1.1 s the bubble is past its 1 s ttl. The == null check relies on Unity's overloaded
        // equality, which reports destroyed objects as null.
        Assert.True(bubble == null);
    }

    [Fact]
    public void J13_PlaceDecalsOnTerrain()
    {
        Transform decals = null;
        UnityHost.Build(() =>
        {
            // The terrain sits at y = 2 and covers 100 × 100 in x and z. Decals must land inside
            // that area at that height.
            var terrain = Point("Terrain", 0, 2, 0).gameObject.AddComponent<Terrain>();
            terrain.terrainData.size = new Vector3(100, 10, 100);
            var shell = UnityHost.AsPrefab(new GameObject("Shell"));
            var generator = UnityHost.AsPrefab(new GameObject("Shells")).AddComponent<RandomPointsDecalGenerator>();
            Set(generator, "_prefabs", new[] { shell });
            Set(generator, "_count", 3);
            var place = new GameObject("Decals").AddComponent<PlaceDecalsOnTerrain>();
            Set(place, "_generatorPrefabs", new[] { generator });
            Set(place, "_count", 4);
            decals = place.transform;
        });
        UnityHost.Run(0.1f);
        var generators = decals.GetComponentsInChildren<RandomPointsDecalGenerator>();
        // Four generator instances are spawned, each with three shells. Every shell is at y = 2
        // and within 5 units of its generator's point projected to that height.
        Assert.Equal(4, generators.Length);
        foreach (var g in generators)
        {
            var p = g.transform.position;
            Assert.InRange(p.x, 0f, 100f);
            Assert.InRange(p.z, 0f, 100f);
            Assert.Equal(3, g.transform.childCount);
            foreach (Transform shell in g.transform)
            {
                Assert.Equal(2f, shell.position.y, 3);
                Assert.InRange(Vector3.Distance(new Vector3(p.x, 2f, p.z), shell.position), 0f, 5.001f);
            }
        }
    }

    [Fact]
    public void J13_DetailObjectsCullingAndIsVisibleFrom()
    {
        Camera cam = null;
        MeshRenderer rock = null;
        UnityHost.Build(() =>
        {
            cam = MainCamera(new Vector3(5, 5, -30));
            new GameObject("Terrain").AddComponent<Terrain>().terrainData.size = new Vector3(10, 0, 10);
            var weed = UnityHost.AsPrefab(new GameObject("Weed")).AddComponent<DetailObject>();
            var details = new GameObject("Details").AddComponent<DetailObjectsController>();
            Set(details, "_detailObjectCount", 3);
            Set(details, "_detailObjectPrefabs", new[] { weed });
            Set(details, "_targetCullingCamera", cam);
            // Generate is non-public and is invoked by reflection, so the detail objects exist
            // before the first frame.
            typeof(DetailObjectsController).GetMethod("Generate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(details, null);
            rock = new GameObject("Rock", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            rock.GetComponent<MeshFilter>().sharedMesh = new Mesh();
            rock.transform.position = new Vector3(5, 0, 5);
        });
        UnityHost.Run(0.1f);
        var shown = Object.FindObjectsOfType<DetailObject>();
        // The camera at (5, 5, -30) looks along +z toward the 10 × 10 terrain, so all three detail
        // objects are active and the rock at (5, 0, 5) counts as visible.
        Assert.Equal(3, shown.Length);
        Assert.True(rock.IsVisibleFrom(cam));

        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        UnityHost.Frame();
        // Turned 180°, the camera faces away. FindObjectsOfType returns only active objects, so an
        // empty result means every detail object was deactivated. IsVisibleFrom returns false both
        // for this camera and for a null camera.
        Assert.Empty(Object.FindObjectsOfType<DetailObject>());
        Assert.False(rock.IsVisibleFrom(cam));
        Assert.False(rock.IsVisibleFrom(null));

        cam.transform.rotation = Quaternion.identity;
        UnityHost.Frame();
        // Facing the terrain again brings back the same instances, compared by instance ID, rather
        // than new ones.
        Assert.Equal(shown.OrderBy(d => d.GetInstanceID()), Object.FindObjectsOfType<DetailObject>().OrderBy(d => d.GetInstanceID()));
    }

    [Fact]
    public void J13_ScreenFadeAndCtaNotification()
    {
        ScreenFade fade = null;
        CtaNotification cta = null;
        TextMesh title = null;
        UnityHost.Build(() =>
        {
            MainCamera(Vector3.zero);
            fade = new GameObject("Fade").AddComponent<ScreenFade>();
            fade.mat = new Material(Shader.Find("Unlit/Color"));
            fade.mesh = new Mesh();
            cta = new GameObject("Cta", typeof(ParticleSystem), typeof(AudioSource)).AddComponent<CtaNotification>();
            title = new GameObject("Title").AddComponent<TextMesh>();
            title.transform.SetParent(cta.transform, false);
            title.gameObject.SetActive(false);
            cta._textMeshes = new[] { title };
        });
        UnityHost.Run(0.4f);
        // The fade starts opaque: alpha is 1 at 0.4 s and has reached 0 by 1.1 s.
        Assert.Equal(1f, fade.mat.color.a);
        UnityHost.Run(0.7f);
        Assert.Equal(0f, fade.mat.color.a);
        fade.FadeToColor();
        UnityHost.Run(0.25f);
        // FadeToColor is about halfway (alpha 0.4–0.6) after 0.25 s and fully opaque by 0.55 s.
        // FadeToClear(true) then gives alpha 0 after a single frame.
        Assert.InRange(fade.mat.color.a, 0.4f, 0.6f);
        UnityHost.Run(0.3f);
        Assert.Equal(1f, fade.mat.color.a);
        fade.FadeToClear(true);
        UnityHost.Frame();
        Assert.Equal(0f, fade.mat.color.a);

        // Activate moves the notification to the given point, shows its text meshes and starts
        // both the audio and the particles.
        cta.Activate(new Vector3(0, 3, 4));
        Assert.Equal(new Vector3(0, 3, 4), cta.transform.position);
        Assert.True(title.gameObject.activeSelf);
        Assert.True(cta.GetComponent<AudioSource>().isPlaying);
        Assert.True(cta.GetComponent<ParticleSystem>().isPlaying);
        UnityHost.Run(1f);
        // After 1 s the title has risen above local y 0.5 and faded below half alpha. By 2.1 s the
        // whole notification object is deactivated.
        Assert.True(title.transform.localPosition.y > 0.5f);
        Assert.True(title.color.a < 0.5f);
        UnityHost.Run(1.1f);
        Assert.False(cta.gameObject.activeSelf);
    }

    [Fact]
    public void J13_LetItRoll()
    {
        GameObject placement = null, model = null;
        UnityHost.Build(() =>
        {
            placement = new GameObject("Placement");
            // Object3dPlacement is added disabled. LetItRoll then acts on its parent placement
            // object.
            placement.AddComponent<Object3dPlacement>().enabled = false;
            model = new GameObject("Model", typeof(LetItRoll));
            model.transform.SetParent(placement.transform);
        });
        UnityHost.Run(1f);
        // The mesh and its collider are attached only after a second has run, so LetItRoll has to
        // pick up children added later.
        var mesh = Point("Mesh", 1, 2, 3);
        mesh.SetParent(model.transform);
        mesh.localScale = Vector3.one * 2f;
        var box = mesh.gameObject.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1, 2, 3);
        Assert.Null(placement.GetComponent<Rigidbody>());
        UnityHost.Run(3f);
        // The Rigidbody appears on the placement only after the extra 3 s. A child named "dummy"
        // under the model carries a BoxCollider copy whose center, size and world bounds match the
        // original's.
        Assert.NotNull(placement.GetComponent<Rigidbody>());
        var copy = model.transform.Find("dummy").GetComponent<BoxCollider>();
        Assert.Equal(box.center, copy.center);
        Assert.Equal(box.size, copy.size);
        Assert.Equal(box.bounds, copy.bounds);
    }

    [Fact]
    public void J13_SharkHelper()
    {
        // SharkHelper is looked up by name in Shark's assembly and cast to Shark, so it is a Shark
        // subclass added as a component by type.
        var type = typeof(Shark).Assembly.GetType("SharkHelper");
        Shark router = null, looper = null;
        Transform a = null, b = null, c = null, d = null;
        Func<string, float, Shark> shark = (name, x) =>
        {
            var s = (Shark)Point(name, x, 0, -2).gameObject.AddComponent(type);
            Set(s, "_priority", SchedulePriority.Normal);
            return s;
        };
        UnityHost.Build(() =>
        {
            NewScheduler(Point("Player", 0, 0, 0));
            a = Point("A", 0, 0, 2);
            b = Point("B", 4, 0, 2);
            c = Point("C", 20, 0, 0);
            d = Point("D", 20, 0, 4);
            router = shark("Router", 0);
            // Router walks A then B and removes itself 1 s after finishing. Looper cycles through
            // C and D.
            Set(router, "Waypoints", new[] { a, b });
            Set(router, "RemoveAfterFinish", true);
            Set(router, "RemoveDelaySeconds", 1);
            looper = shark("Looper", 20);
            Set(looper, "FinishLoop", new[] { c, d });
        });
        var visits = new List<Transform>();
        bool reachedB = false;
        for (int i = 0; i < 240; i++)
        {
            UnityHost.Frame();
            // The |= keeps reachedB true once set. The null check covers the router after it has
            // been destroyed.
            reachedB |= router != null && Vector3.Distance(router.transform.position, b.position) < 1f;
            var at = new[] { c, d }.FirstOrDefault(p => Vector3.Distance(p.position, looper.transform.position) < 1f);
            // Only changes of waypoint are recorded, so staying near C for several frames counts
            // once. The expected C, D, C shows the loop returning to its start.
            if (at != null && (visits.Count == 0 || visits.Last() != at)) visits.Add(at);
        }
        Assert.True(reachedB);
        Assert.True(router == null);
        Assert.Equal(new[] { c, d, c }, visits.Take(3));
    }

    [Fact]
    public void J13_SpawnZoneAndTrigger()
    {
        SpawnZone zone = null, ball = null;
        GameObject reef = null;
        Transform player = null;
        UnityHost.Build(() =>
        {
            reef = new GameObject("Reef", typeof(SpawnLocation));
            var z = Point("Zone", 10, 0, 0);
            z.SetParent(reef.transform);
            z.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            zone = z.gameObject.AddComponent<SpawnZone>();
            var b = Point("Ball", 0, 0, 30).gameObject;
            b.AddComponent<SphereCollider>().radius = 2f;
            ball = b.AddComponent<SpawnZone>();
            player = new GameObject("Player", typeof(SphereCollider), typeof(Rigidbody), typeof(SpawnTrigger)).transform;
        });
        UnityHost.Frame();
        // SpawnZone makes its collider a trigger and sets loc to the SpawnLocation on its parent.
        Assert.True(zone.GetComponent<Collider>().isTrigger);
        Assert.Same(reef.GetComponent<SpawnLocation>(), zone.loc);
        for (int i = 0; i < 20; i++)
        {
            var p = zone.GetRandomPoint();
            // The 4-unit box centred at (10, 0, 0) gives x in 8–12 and y in −2–2. The radius-2
            // sphere at (0, 0, 30) gives points at most 2 away.
            Assert.InRange(p.x, 8f, 12f);
            Assert.InRange(p.y, -2f, 2f);
            Assert.InRange(Vector3.Distance(new Vector3(0, 0, 30), ball.GetRandomPoint()), 0f, 2.001f);
        }
        // Moving the player, which carries SpawnTrigger, into the zone is expected to log both a
        // trigger message and a load message naming the zone.
        player.position = new Vector3(10, 0, 0);
        UnityHost.Frame();
        Assert.Contains("Trigger - Zone", UnityHost.Logs);
        Assert.Contains("Load - Zone", UnityHost.Logs);
    }

    class Preset : EnvironPreset
    {
        /// <summary>
        /// The subclass exists only so a test can set fogColor and fogDensity at construction.
        /// </summary>
        public Preset(Color32 color, float density) { fogColor = color; fogDensity = density; }
    }

    [Fact]
    public void J13_EnvironPreset()
    {
        var shallow = new Preset(new Color32(0, 100, 200, 255), 0.02f);
        var deep = new Preset(new Color32(200, 0, 0, 255), 0.1f);
        shallow.Setup();
        Assert.Equal(new Color32(0, 100, 200, 255), (Color32)RenderSettings.fogColor);
        Assert.Equal(0.02f, RenderSettings.fogDensity);
        // Blend changes shallow in place, as the following Setup shows. At 0.25 the color goes
        // 0→200, 100→0 and 200→0, giving 50, 75 and 150. The density goes 0.02 + 0.25 × 0.08 =
        // 0.04.
        shallow.Blend(deep, 0.25f);
        shallow.Setup();
        Assert.Equal(new Color32(50, 75, 150, 255), (Color32)RenderSettings.fogColor);
        Assert.Equal(0.04f, RenderSettings.fogDensity, 5);
    }

    [Fact]
    public void J13_XFishDemoController()
    {
        FishNavAgent plain = null;
        BaseFishAI fish = null;
        UnityHost.Build(() =>
        {
            var target = Point("Target", 10, 0, 0);
            NewScheduler(target);
            new GameObject("Grid", typeof(WorldGrid));
            plain = new GameObject("Plain").AddComponent<FishNavAgent>();
            plain.speed = 2f;
            plain.rotateSpeed = 90f;
            var f = Point("Fish", 12, 0, 0).gameObject;
            f.AddComponent<SphereCollider>();
            f.AddComponent<FishNavAgent>().speed = 1f;
            fish = f.AddComponent<BaseFishAI>();
            new GameObject("Demo").AddComponent<XFishDemoController>().target = target;
        });
        // Pressing Alpha2 after a 1.1 s warm-up makes the plain agent move (x > 1) while facing +z
        // within 0.001.
        UnityHost.Run(1.1f);
        UnityHost.Press(KeyCode.Alpha2);
        UnityHost.Run(1f);
        Assert.True(plain.transform.position.x > 1f);
        Near(Vector3.forward, plain.transform.forward, 0.001f);

        // Escape stops the agent; its position stays exactly the same over the next 0.5 s.
        UnityHost.Press(KeyCode.Escape);
        UnityHost.Frame();
        var stopped = plain.transform.position;
        UnityHost.Run(0.5f);
        Assert.Equal(stopped, plain.transform.position);

        UnityHost.Press(KeyCode.Alpha1);
        UnityHost.Run(0.5f);
        // After Alpha1 the agent turns toward the target at x = 10, with forward more than 0.3
        // along +x.
        Assert.True(Vector3.Dot(plain.transform.forward, Vector3.right) > 0.3f);

        Assert.Equal("IdleGoal", fish.curGoal);
        // The fish starts on IdleGoal, and one frame after Mouse0 it is on FearGoal.
        UnityHost.Press(KeyCode.Mouse0);
        UnityHost.Frame();
        Assert.Equal("FearGoal", fish.curGoal);
    }

    [Fact]
    public void J13_Events()
    {
        Move move = null;
        UnityHost.Build(() =>
        {
            move = new GameObject("Player").AddComponent<Move>();
            move.Canvas = new GameObject("Canvas");
            move.HeadCam = MainCamera(Vector3.zero).gameObject;
        });
        var got = new List<Transform>();
        // The throwing listener is subscribed first. The good listener must still receive every
        // event, so a failure in one listener does not stop delivery to the others.
        Action<Transform> broken = t => { throw new InvalidOperationException("listener failed"); };
        Action<Transform> listener = got.Add;
        Events.Subscribe(broken);
        Events.Subscribe(listener);
        try
        {
            // BeginMoving publishes the player's transform and StopMoving publishes null. After
            // the good listener unsubscribes, the second BeginMoving reaches only the broken one.
            move.BeginMoving();
            move.StopMoving();
            Events.Unsubscribe(listener);
            move.BeginMoving();
        }
        finally
        {
            // Events is static, so both listeners are removed even if an assertion throws, keeping
            // them out of later tests.
            Events.Unsubscribe(broken);
            Events.Unsubscribe(listener);
        }
        Assert.Equal(new[] { move.transform, null }, got);
        // The broken listener ran for all three events, and each exception was logged instead of
        // propagating.
        Assert.Equal(3, UnityHost.Logs.Count(l => l.Contains("listener failed")));
    }
}

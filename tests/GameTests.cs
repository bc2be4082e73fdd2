/*
 * Drives whole play sessions through the UnityHost frame loop and checks the shark game end to
 * end: a predator round from spawn to the score table, free mode where fish flee, Cardboard and
 * Daydream input and back handling, debug-build controls, store unlocks and the timed in-game
 * popup. The constructor resets the host and the static state the game reads (viewer platform,
 * head rotation, mode, unlock flags, cached store) and then registers the scenes. Each test
 * therefore starts from the same world whatever ran before it. Tests load a scene, advance frames
 * or seconds, and assert on components, logged analytics lines and PlayerPrefs.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    public GameTests()
    {
        UnityHost.Reset();
        GvrSettings.ViewerPlatform = GvrSettings.ViewerPlatformType.Cardboard;
        GvrHead.HeadRotation = Quaternion.identity;
        GameManager.Mode = GameMode.Predator;
        // The unlock flags are set by property name through reflection. If a property is missing,
        // GetProperty returns null and the constructor throws before any test body runs.
        foreach (var unlock in new[] { "IsCavernsUnlocked", "IsCemeteryUnlocked", "IsBetterMainMenu" }) typeof(GameManager).GetProperty(unlock).SetValue(null, false);
        // Clears the store controller and extension provider that Purchaser caches, so a store
        // installed by an earlier test, such as PaidStore, does not carry over.
        ForgetStore();
        Scenes.Register();
    }

    static void ForgetStore()
    {
        foreach (var f in new[] { "m_StoreController", "m_StoreExtensionProvider" }) typeof(Purchaser).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// Advances one frame after the press so the game's Update sees the key before the caller
    /// asserts.
    /// </summary>
    static void Key(KeyCode key)
    {
        UnityHost.Press(key);
        UnityHost.Frame();
    }

    /// <summary>
    /// Counts exact matches only, so a longer line that merely contains the text is not counted;
    /// QuarafenTests.Logged matches substrings instead.
    /// </summary>
    static int Logged(string line) { return UnityHost.Logs.Count(l => l == line); }

    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    [Fact]
    public void J1_PredatorRoundEndsInTheBestScoreTable()
    {
        // Seeds the first high-score slot with 1000, so the final table must show 1000 first and
        // this round's score second.
        PlayerPrefs.SetInt("SharkEternalHighScore0", 1000);
        UnityHost.LoadScene("GameScene");
        var xp = Object.FindObjectOfType<XPlayer>();
        var move = xp.GetComponent<Move>();
        UnityHost.Frame();
        // After one frame, the player's parent must sit exactly on one of the
        // INTERESTING_LOCATIONS children.
        Assert.Contains(GameObject.Find("INTERESTING_LOCATIONS").transform.Cast<Transform>(), t => t.position == xp.transform.parent.position);
        Assert.Equal(Locale.GetText("Instruction"), xp.InstructionText.text);
        Assert.False(move.Moving);
        // By 1.5 s the instruction phase has ended and movement has begun, and health has drained
        // into the narrow range checked here.
        UnityHost.Run(1.5f);
        Assert.True(move.Moving);
        Assert.InRange(xp.HealthSlider.value, 138f, 139.9f);
        while (!xp.GameOverPanel.gameObject.activeSelf && Time.time < 400f) UnityHost.Frame();
        int eaten = Logged("Analytics: Game:Eat");
        Assert.InRange(eaten, 1, 6);
        // Expected death time is a 1 s lead-in plus the total health (MaxHealth plus EatHealth per
        // fish eaten) divided by the drain rate. For example, MaxHealth 100, EatHealth 10,
        // DieSpeed 5 and 3 fish give 1 + 130/5 = 27 s, and the check allows 0.1 s past that.
        float diesAt = 1f + (XPlayer.MaxHealth + eaten * xp.EatHealth) / xp.DieSpeed;
        Assert.InRange(Time.time, diesAt, diesAt + 0.1f);
        // Rebuilds the expected score by calling Correct once per eaten fish on a fresh Score, so
        // the test follows Score's own rules rather than hard-coded points.
        var rules = new Score();
        for (int i = 0; i < eaten; i++) rules.Correct();
        Assert.Equal(rules.Value, xp.Score.Value);
        Assert.Equal(eaten * xp.scorePerFish, xp.ScoreInt);
        Assert.Contains("Analytics: Score {Score=" + xp.Score.Value + ", High=1000}", UnityHost.Logs);
        // Each eaten fish must be marked dead in the spawner and leave exactly one Corpse.
        Assert.Equal(eaten, SpawnController.Instance.Objects.Count(o => o.isDead));
        Assert.Equal(eaten, Object.FindObjectsOfType<Corpse>().Length);
        Assert.False(move.Moving);
        Assert.True(xp.GameOverPanel.gameObject.activeInHierarchy);
        Assert.Equal(1, Logged("Analytics: Game:Die"));
        Assert.Equal(xp.Score.IntValue.ToString(), xp.LeftScore.text);
        // The table has five lines: the seeded 1000, this round's score, then empty slots shown as
        // 0. The new score is also stored in the second PlayerPrefs slot.
        Assert.Equal(new[] { "1. 1000", "2. " + xp.Score.IntValue, "3. 0", "4. 0", "5. 0" }, xp.ScoreLines.Select(t => t.text));
        Assert.Equal(xp.Score.IntValue, PlayerPrefs.GetInt("SharkEternalHighScore1"));
    }

    [Fact]
    public void J2_FreeModeFishFleeInsteadOfBeingEaten()
    {
        // Free mode replaces eating with scaring, so this round must log no Eat or Die events.
        GameManager.Mode = GameMode.Free;
        UnityHost.LoadScene("Caverns");
        var xp = Object.FindObjectOfType<XPlayer>();
        UnityHost.Run(1.5f);
        Assert.False(xp.vrHud.gameObject.activeSelf);
        Assert.Equal(3f, xp.fishCatcher.radius);
        BaseFishAI fish = null;
        // Polls up to 600 frames for any fish whose goal is FearGoal. If none appears, fish stays
        // null and the next dereference fails the test.
        for (int i = 0; i < 600 && fish == null; i++)
        {
            UnityHost.Frame();
            fish = Object.FindObjectsOfType<BaseFishAI>().FirstOrDefault(f => f.curGoal == "FearGoal");
        }
        // One more frame lets the scared fish's nav agent choose its target before the private
        // _target field is read by reflection.
        UnityHost.Frame();
        var target = (Vector3)typeof(FishNavAgent).GetField("_target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fish.agent);
        // A positive dot product means the target lies on the side away from the player. Example:
        // player at 0, fish at 2 and target at 3 give (3-2)·(2-0) = 2 > 0.
        Assert.True(Vector3.Dot(target - fish.Position, fish.Position - xp.transform.position) > 0f);
        // The flee step is bounded by 1.5 times the player distance times Size times
        // fear.distance, so it scales with how close the player is.
        Assert.True(Vector3.Distance(target, fish.Position) < 1.5f * Vector3.Distance(fish.Position, xp.transform.position) * fish.Size * fish.fear.distance);
        // 200 s of free swimming must log EatFree, but never Eat or Die, and must leave no
        // corpses.
        UnityHost.Run(200f);
        Assert.Equal(0, Logged("Analytics: Game:Eat") + Logged("Analytics: Game:Die"));
        Assert.NotEqual(0, Logged("Analytics: Game:EatFree"));
        Assert.Empty(Object.FindObjectsOfType<Corpse>());
    }

    [Fact]
    public void J7_CardboardUsesTheReticleAndBackLeavesForTheMainMenu()
    {
        UnityHost.LoadScene("GameScene");
        var platform = Object.FindObjectOfType<Platform>();
        UnityHost.Frame();
        // Cardboard shows the gaze pointer, generic menu and ads and hides the Daydream controller
        // and menu. The gaze pointer is registered as the active pointer and no Daydream popup
        // exists.
        Assert.True(platform.pointer.gameObject.activeSelf && platform.genericMenu.gameObject.activeSelf && platform.ads.gameObject.activeSelf);
        Assert.False(platform.controller.gameObject.activeSelf || platform.daydreamMenu.gameObject.activeSelf);
        Assert.Same(platform.pointer, GvrPointerManager.Pointer);
        Assert.Null(GameObject.Find("DaydreamIngamePopup"));
        // Once play starts, the pointer is unregistered and hidden.
        UnityHost.Run(1.5f);
        Assert.Null(GvrPointerManager.Pointer);
        Assert.False(platform.pointer.gameObject.activeSelf);
        // A huge DieSpeed kills the shark within half a second, which brings the pointer back for
        // the game-over screen.
        Object.FindObjectOfType<XPlayer>().DieSpeed = 1000f;
        UnityHost.Run(0.5f);
        Assert.Same(platform.pointer, GvrPointerManager.Pointer);
        // On Cardboard, Escape returns to MainMenu without requesting quit.
        Key(KeyCode.Escape);
        Assert.Equal("MainMenu", Scene);
        Assert.False(UnityHost.QuitRequested);
    }

    [Fact]
    public void J7_DaydreamUsesTheControllerAndItsAppButtonAsBack()
    {
        GvrSettings.ViewerPlatform = GvrSettings.ViewerPlatformType.Daydream;
        UnityHost.LoadScene("GameScene");
        var platform = Object.FindObjectOfType<Platform>();
        UnityHost.Frame();
        Assert.True(platform.controller.gameObject.activeSelf && platform.daydreamMenu.gameObject.activeSelf);
        Assert.False(platform.pointer.gameObject.activeSelf || platform.genericMenu.gameObject.activeSelf || platform.ads.gameObject.activeSelf);
        // Daydream points with the laser and labels the controller with the localized text for
        // touchPadId.
        Assert.Same(platform.laser, GvrPointerManager.Pointer);
        Assert.Equal(Locale.GetText(platform.touchPadId), platform.controller.GetComponentInChildren<TextMesh>().text);
        // The app button acts as back and leaves GameScene for MainMenu.
        GvrController.PressAppButton();
        UnityHost.Frame();
        Assert.Equal("MainMenu", Scene);
        // After reloading the game, Escape on Daydream requests quit instead of changing scene.
        UnityHost.LoadScene("GameScene");
        Key(KeyCode.Escape);
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void J7_InDebugBuildsBackTogglesTheDebugMenuAndShiftAndAdsSpeedUp()
    {
        // In a debug build, Escape stops movement and opens SimpleMenu, and a second Escape
        // resumes, still in GameScene.
        UnityHost.IsDebugBuild = true;
        UnityHost.LoadScene("GameScene");
        UnityHost.Run(1.5f);
        var xp = Object.FindObjectOfType<XPlayer>();
        var move = xp.GetComponent<Move>();
        Assert.True(move.Moving && !SimpleMenu.Instance.gameObject.activeSelf);
        Key(KeyCode.Escape);
        Assert.True(!move.Moving && SimpleMenu.Instance.gameObject.activeSelf);
        Key(KeyCode.Escape);
        Assert.True(move.Moving && !SimpleMenu.Instance.gameObject.activeSelf);
        Assert.Equal("GameScene", Scene);

        // Distance moved in one frame. At constant speed this equals Speed times FrameTime, which
        // the first measurement checks.
        float Step()
        {
            var from = move.transform.position;
            UnityHost.Frame();
            return Vector3.Distance(from, move.transform.position);
        }
        float step = Step();
        Assert.Equal(move.Speed * UnityHost.FrameTime, step, 4);
        // Killing the shark at once reaches the game-over state. Pressing BoostSpeed and then
        // StartButton restarts with FastShark active.
        xp.DieSpeed = 5000f;
        UnityHost.Frame();
        UnityHost.Press("BoostSpeed");
        UnityHost.Press("StartButton");
        Assert.True(xp.FastShark.activeSelf);
        // Holding Shift adds the second speed-up, and DieSpeed 1 keeps the shark alive for the
        // measured frame. Together the two speed-ups give 2 × SpeedBonusMul × base step; for
        // example, SpeedBonusMul 1.5 and a base step of 0.1 give 0.3.
        UnityHost.Hold(KeyCode.LeftShift, true);
        xp.DieSpeed = 1f;
        Assert.Equal(2f * move.SpeedBonusMul * step, Step(), 4);
        // The next death clears FastShark. With Shift released, a plain restart moves at the base
        // step again.
        xp.DieSpeed = 5000f;
        UnityHost.Frame();
        Assert.False(xp.FastShark.activeSelf);
        UnityHost.Hold(KeyCode.LeftShift, false);
        xp.DieSpeed = 1f;
        UnityHost.Press("StartButton");
        Assert.Equal(step, Step(), 4);
    }

    /// <summary>
    /// A store stub that lists both unlock products, with a receipt only on Caverns, and completes
    /// any purchase at once by passing it to ProcessPurchase.
    /// </summary>
    class PaidStore : IStoreController, IExtensionProvider
    {
        public ProductCollection products { get; } = new ProductCollection(new[] { Purchaser.kCavernsUnlock, Purchaser.kCemeteryUnlock }
            .Select(id => new Product(new ProductDefinition(id, ProductType.NonConsumable), true, id == Purchaser.kCavernsUnlock ? "receipt" : null)).ToArray());
        public void InitiatePurchase(Product product) { Purchaser.Instance.ProcessPurchase(new PurchaseEventArgs(product)); }
        public T GetExtension<T>() where T : IStoreExtension { return default(T); }
    }

    [Fact]
    public void J8_DaydreamUnlocksGoThroughTheStore()
    {
        GvrSettings.ViewerPlatform = GvrSettings.ViewerPlatformType.Daydream;
        UnityHost.LoadScene("MainMenu");
        // Purchasing is not ready right after the scene loads and becomes ready after one frame.
        Assert.False(Platform.IsPurchasingReady());
        UnityHost.Frame();
        Assert.True(Platform.IsPurchasingReady());
        Assert.False(GameManager.IsCavernsUnlocked);
        // Without a real store, the buy is logged and then fails as PurchasingUnavailable, so
        // Caverns stays locked.
        Platform.UnlockCaverns("Caverns");
        UnityHost.Frame();
        Assert.Equal(1, Logged("Analytics: IAP:Buy {productId=caverns_unlock}"));
        Assert.Equal(1, Logged("OnPurchaseFailed: FAIL. Product: 'caverns_unlock', PurchaseFailureReason: PurchasingUnavailable"));
        Assert.False(GameManager.IsCavernsUnlocked);

        var paid = new PaidStore();
        // Initializing with PaidStore unlocks Caverns from its receipt alone. Cemetery has no
        // receipt and stays locked until it is bought.
        Purchaser.Instance.OnInitialized(paid, paid);
        Assert.True(GameManager.IsCavernsUnlocked);
        Assert.False(GameManager.IsCemeteryUnlocked);
        Purchaser.Instance.Unlock(Purchaser.kCemeteryUnlock);
        Assert.True(GameManager.IsCemeteryUnlocked);
        Assert.Equal(1, Logged("Analytics: Game:UnlockedCemetery:iap"));
        // kBetterMainMenu is not among the stub's products, so the buy fails as invalid_product
        // and the flag stays false.
        Purchaser.Instance.Unlock(Purchaser.kBetterMainMenu);
        Assert.Equal(1, Logged("Analytics: IAP:Buy:Fail {productId=better_mm_unlock, reason=invalid_product}"));
        Assert.False(GameManager.IsBetterMainMenu);
    }

    [Fact]
    public void J10_DaydreamPopupStopsTheGameAndOffersTheOtherScenes()
    {
        GvrSettings.ViewerPlatform = GvrSettings.ViewerPlatformType.Daydream;
        UnityHost.LoadScene("GameScene");
        var popup = Object.FindObjectOfType<DaydreamIngamePopup>();
        var move = Object.FindObjectOfType<Move>();
        // Popup texts are gathered by name, inactive ones included, so their GameObjects can be
        // checked as they toggle.
        var marks = popup.GetComponentsInChildren<UnityEngine.UI.Text>(true).ToDictionary(t => t.name, t => t.gameObject);
        // The popup must still be hidden at 39.5 s and shown by 40.5 s. While it is open, movement
        // stops and the laser is the active pointer.
        UnityHost.Run(39.5f);
        Assert.False(popup.gameObject.activeSelf);
        UnityHost.Run(1f);
        Assert.True(popup.gameObject.activeSelf);
        Assert.False(move.Moving);
        Assert.Same(Object.FindObjectOfType<Platform>().laser, GvrPointerManager.Pointer);
        Assert.False(marks["CavernsLock"].activeSelf || marks["CemeteryLock"].activeSelf || marks["CavernsWaiting"].activeSelf);

        // Dropping the cached store turns on the waiting marker for both scenes. After purchasing
        // is re-initialized, pressing Caverns fails as PurchasingUnavailable.
        ForgetStore();
        UnityHost.Frame();
        Assert.True(marks["CavernsWaiting"].activeSelf && marks["CemeteryWaiting"].activeSelf);
        Purchaser.Instance.InitializePurchasing();
        UnityHost.Frame();
        UnityHost.Press("Caverns");
        UnityHost.Frame();
        Assert.Equal(1, Logged("OnPurchaseFailed: FAIL. Product: 'caverns_unlock', PurchaseFailureReason: PurchasingUnavailable"));
        // Unlocking Caverns directly turns on CavernsLock only and clears its waiting marker.
        GameManager.UnlockCaverns("test");
        UnityHost.Frame();
        Assert.True(marks["CavernsLock"].activeSelf && !marks["CemeteryLock"].activeSelf && !marks["CavernsWaiting"].activeSelf);

        var from = move.transform.position;
        // Continue closes the popup, resumes movement and releases the pointer.
        UnityHost.Press("Continue");
        UnityHost.Run(1f);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(move.Moving && move.transform.position != from);
        Assert.Null(GvrPointerManager.Pointer);
        // The popup returns after another 40 s. With Cemetery unlocked, its button loads Cemetery
        // in Free mode, and the popup there leads on to Caverns.
        UnityHost.Run(40f);
        Assert.True(popup.gameObject.activeSelf);
        GameManager.UnlockCemetery("test");
        UnityHost.Press("Cemetery");
        UnityHost.Frame();
        Assert.Equal("Cemetery", Scene);
        Assert.Equal(GameMode.Free, GameManager.Mode);
        UnityHost.Run(41f);
        UnityHost.Press("Caverns");
        UnityHost.Frame();
        Assert.Equal("Caverns", Scene);
    }
}

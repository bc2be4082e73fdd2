/*
 * Static unlock flags and the current game mode, shared across the game. Each Unlock method sets
 * its flag and sends an Analytics custom event whose name ends with the given kind. The matching
 * Set method sets the same flag without an event.
 */
using UnityEngine;
using UnityEngine.Analytics;

public static class GameManager {

    public static bool IsCavernsUnlocked { get; private set; }
    public static bool IsCemeteryUnlocked { get; private set; }
    public static bool IsBetterMainMenu { get; private set; }
    private static GameMode _gameMode;

    /// <summary>
    /// All flags start locked when the class is first used.
    /// </summary>
    static GameManager() {
        IsCavernsUnlocked = false;
        IsCemeteryUnlocked = false;
        IsBetterMainMenu = false;
    }

	public static void UnlockCaverns(string kind) {
        IsCavernsUnlocked = true;
        // For kind "Shop" the event name becomes "Game:UnlockedCaverns:Shop".
        Analytics.CustomEvent("Game:UnlockedCaverns:" + kind, null);
    }

    public static void SetUnlockCaverns() {
        IsCavernsUnlocked = true;
    }

    public static void UnlockCemetery(string kind) {
        IsCemeteryUnlocked = true;
        Analytics.CustomEvent("Game:UnlockedCemetery:" + kind, null);
    }
    
    public static void SetUnlockCemetery() {
        IsCemeteryUnlocked = true;
    }

    public static void UnlockBetterMainMenu(string kind) {
        IsBetterMainMenu = true;
        Analytics.CustomEvent("Game:BetterMainMenu:" + kind, null);
    }
    
    public static void SetBetterMainMenu() {
        IsBetterMainMenu = true;
    }

    public static GameMode Mode {
        get {
            return _gameMode;
        }
        set {
            _gameMode = value;
        }
    }
}

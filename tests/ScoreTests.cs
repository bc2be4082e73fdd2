/*
 * Drives Score through streaks, penalties and its per-mode best-score table. The table persists in
 * PlayerPrefs, so a fresh Score can read back what another pushed.
 */
using System;
using UnityEngine;
using Xunit;

public class ScoreTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset host with empty
    /// tables.
    /// </summary>
    public ScoreTests() { UnityHost.Reset(); }

    /// <summary>
    /// Makes a score whose single Correct, at the start of a streak, adds exactly the given value.
    /// </summary>
    static Score Scored(float value, string mode = "Predator")
    {
        var s = new Score { GamePrefix = "Shark", GameMode = mode, BasicAdd = value };
        s.Correct();
        return s;
    }

    [Fact]
    public void J3_StreakPenaltyAndBestTable()
    {
        var s = new Score { GamePrefix = "Shark", GameMode = "Predator", BasicPenalty = 10 };
        s.Reset();
        for (int i = 0; i < 6; i++) s.Correct();
        // Five answers at 50 make 250, so the sixth adds 62.5, a 1.25 multiplier once the streak
        // passes five.
        Assert.Equal(312.5f, s.Value);
        s.Wrong();
        // The penalty is not multiplied: 312.5 minus 10 is 302.5, which the integer view reports
        // as 303.
        Assert.Equal(303, s.IntValue);
        Assert.True(s.PushBest());

        var next = new Score { GamePrefix = "Shark", GameMode = "Predator" };
        next.ReadBestScores();
        Assert.Equal(new[] { 303, 0, 0, 0, 0 }, next.BestScores);
    }

    [Fact]
    public void StreakGrowsPastThresholdStopsAtMaxAndWrongRestartsIt()
    {
        var s = new Score { BasicPenalty = 10 };
        s.Reset();
        for (int i = 0; i < 5; i++) s.Correct();
        Assert.Equal(1f, s.Multiplier);
        for (int i = 0; i < 12; i++) s.Correct();
        Assert.Equal(4f, s.Multiplier);
        s.Correct();
        Assert.Equal(4f, s.Multiplier);
        s.Correct();
        Assert.Equal(4f, s.Multiplier);

        float before = s.Value;
        s.Wrong();
        Assert.Equal(before - 10, s.Value);
        Assert.Equal(1f, s.Multiplier);
        s.Correct();
        Assert.Equal(before - 10 + 50, s.Value);
    }

    [Fact]
    public void TableKeepsFiveSortedEntriesPerModeAndTiesDoNotPassAhead()
    {
        // PushBest is true only for a strictly new top score. Lower scores and a tie with the top
        // are still filed, which is why 100 appears twice below.
        Assert.True(Scored(60).PushBest());
        Assert.True(Scored(80).PushBest());
        Assert.True(Scored(100).PushBest());
        Assert.False(Scored(70).PushBest());
        Assert.False(Scored(70).PushBest());
        Assert.False(Scored(100).PushBest());
        Assert.False(Scored(50).PushBest());
        Assert.False(Scored(10).PushBest());
        Assert.True(Scored(5, "Free").PushBest());

        var s = Scored(0);
        s.ReadBestScores();
        Assert.Equal(new[] { 100, 100, 80, 70, 70 }, s.BestScores);
        var free = Scored(0, "Free");
        free.ReadBestScores();
        Assert.Equal(new[] { 5, 0, 0, 0, 0 }, free.BestScores);
    }

    [Fact]
    public void EmptyPrefixOrModeIsRejectedNullIsNot()
    {
        var noPrefix = Scored(10);
        noPrefix.GamePrefix = "";
        Assert.Throws<ArgumentException>(() => noPrefix.PushBest());
        Assert.Throws<ArgumentException>(() => Scored(10, "").ReadBestScores());
        // An empty prefix or mode throws, but a null mode is accepted and files its top entry
        // under the key checked next.
        Assert.True(Scored(10, null).PushBest());
        Assert.Equal(10, PlayerPrefs.GetInt("SharkEternalHighScore0"));
    }
}

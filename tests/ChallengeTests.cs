/*
 * Tests the challenge stage panel: unlocking by stored progress, picking and starting a stage, a
 * blocked car sending the player to a filtered garage, the stage cards' badges, and
 * RaceEnvironment's Init and Reset. On reads one child object's active flag from each stage card,
 * in card order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ChallengeTests : World
{
    static bool[] On(StagePnl[] c, System.Func<StagePnl, GameObject> f) => c.Select(p => f(p).activeSelf).ToArray();

    [Fact]
    public void StagesUnlockInOrderAndStartLoadsTrack()
    {
        Menu();
        // A stored value of 1 leaves stage 0 done with a cup, stage 1 unlocked and current, stage
        // 2 locked.
        MyPlayerPrefs.SetInt("Challenge_1_Complete_state", 1);
        var loaded = new List<string>();
        SceneManager.sceneLoaded += (s, m) => loaded.Add(s.name + m);
        var cs = Open(1);
        var c = cs.GetComponentsInChildren<StagePnl>();
        Assert.Equal(3, c.Length);
        Assert.Equal(1, cs.CurrentStage);
        Assert.Equal(new[] { true, true, false }, On(c, p => p.UnLockObj));
        Assert.Equal(new[] { false, false, true }, On(c, p => p.LockObj));
        Assert.Equal(new[] { true, false, false }, On(c, p => p.CupObj));
        Assert.Equal(new[] { false, true, false }, On(c, p => p.ActiveObj));
        // Clicking a locked stage changes nothing; clicking a finished one selects it.
        c[2].OnPointerClick(null);
        Assert.Equal(1, cs.CurrentStage);
        c[0].OnPointerClick(null);
        Assert.Equal(new[] { true, false, false }, On(c, p => p.ActiveObj));
        cs.StartBtn();
        Assert.Equal((1000, 120, 5000, 2), (RaceEnvironment.Score, RaceEnvironment.TimeSeconds, RaceEnvironment.Credits, RaceEnvironment.SecretCarId));
        Assert.True(Host.RunUntil(() => RaceEnvironment.isLoaded));
        // Loading goes through the EmptySingle scene, then the track as a single scene, then its
        // day variant additively.
        Assert.Equal(new[] { "EmptySingle", "Track_1Single", "Track_1_DayAdditive" }, loaded);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void RestrictedCarShowsPanelAndGarageOpensFilteredSelection()
    {
        Menu();
        var cs = Open(9);
        cs.StartBtn();
        cs.StartBtn();
        // Two presses and 1.2 s still give one restriction panel and no race.
        Host.Run(1.2f);
        var r = leagueSetup.Instance.GetComponentsInChildren<RestrictionPnl>();
        Assert.Single(r);
        Assert.False(RaceEnvironment.isLoading || RaceEnvironment.isRace);
        r[0].Garage();
        Host.Run(1.1f);
        Assert.True(CarFilter.Use);
        Assert.True(Menu_Manager.Instance.Car_Selection_Menu.activeSelf);
        Assert.False(r[0]);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void StageCardShowsBadgeLapsAndTime()
    {
        Menu();
        var cs = Open(1);
        cs.Race.Complicacy[0].TimeSeconds = 0;
        cs.SetCurentStage(0);
        // Cards are taken with inactive ones included and the first found skipped; with
        // TimeSeconds 0 the first card hides its time.
        var c = cs.GetComponentsInChildren<StagePnl>(true).Skip(1).ToArray();
        Assert.Equal(new[] { false, false, true }, On(c, p => p.DubbleCreditsObj));
        Assert.Equal(new[] { true, true, false }, On(c, p => p.PrizObj));
        Assert.Equal(new[] { false, true, true }, On(c, p => p.TimeObj));
        Assert.Equal(new[] { false, true, false }, On(c, p => p.LapsObj));
        Assert.Equal(("5000", "2", "04:00:00"), (c[0].MoneyTxt.text, c[1].LapsText.text, c[1].TimeTxt.text));
    }

    [Fact]
    public void EnvironmentInitNullKeepsAndResetClears()
    {
        RaceEnvironment.Score = 5;
        RaceEnvironment.SceneName = "T";
        // Init(null) leaves the values alone and does not enter a race; Reset sets ids to -1,
        // score 0 and HitPenalty 100, keeping SceneName.
        RaceEnvironment.Init(null);
        Assert.Equal(5, RaceEnvironment.Score);
        Assert.False(RaceEnvironment.isRace);
        RaceEnvironment.isStart = true;
        RaceEnvironment.HitPenalty = 7;
        RaceEnvironment.Reset();
        Assert.Equal((-1, -1, -1, 0, 100f, "T"), (RaceEnvironment.Challenge_ID, RaceEnvironment.SecretCarId, RaceEnvironment.SecretWheelId, RaceEnvironment.Score, RaceEnvironment.HitPenalty, RaceEnvironment.SceneName));
        Assert.False(RaceEnvironment.isStart);
    }
}

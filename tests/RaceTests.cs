/*
 * Drives the race flow from start to finish. A challenge race is started from the menu, and its
 * score and credits are either forced or earned by driving. The clock then runs past the race time
 * so the finish screen appears, and the test checks its texts, the payout, the saved flags and the
 * return to the main menu. Go and Fin are the shared setup: Go picks the difficulty by pre-marking
 * earlier stages, and Fin fixes the outcome just before time runs out. The last two tests drive
 * the recorder directly: they record or save poses, load them back and play them on a car.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : World
{
    /// <summary>
    /// Money is the live in-memory balance and Pref reads the stored value, so a test that compares
    /// both checks that a payout was also persisted; a key that was never written reads as 0.
    /// </summary>
    static int Money => GameManager.Instance.Player_Money;
    static int Pref(string k) => MyPlayerPrefs.GetInt(k, 0);

    /// <summary>
    /// Stage 0 plays the first difficulty. Stage 1 pre-marks the first stage complete so the normal
    /// stage runs, and stage 2 also marks normal complete so the hard stage runs. The flags are
    /// written before the challenge is opened.
    /// </summary>
    void Go(int stage)
    {
        Menu();
        if (stage > 0) MyPlayerPrefs.SetInt("Challenge_1_Complete_state", 1);
        if (stage > 1) MyPlayerPrefs.SetInt("Challenge_1_Normal_Complete_state", 1);
        Open(1).StartBtn();
        // Blocks until the race reports it has started, so the time Fin runs is counted from the
        // real start.
        Host.RunUntil(() => RaceEnvironment.isStart);
    }

    /// <summary>
    /// Writes score and credits just before the clock passes the race time, so the finish screen
    /// uses these values rather than anything earned by driving. The clock runs one second past the
    /// race time in half-second steps, and the method returns the finish screen found afterwards.
    /// </summary>
    static RaceFinish Fin(int score, int credits)
    {
        RaceEnvironment.RaceScore = score;
        RaceEnvironment.RaceCredits = credits;
        Host.Run(RaceEnvironment.TimeSeconds + 1, 0.5f);
        return Object.FindObjectOfType<RaceFinish>();
    }

    [Fact]
    public void DriftWinPaysPrizeOnceAndGivesSecretCar()
    {
        Menu();
        Race(1);
        // A sideways velocity makes the car slide for the whole race, which must earn at least
        // 1000 points on its own.
        CarManager.Instance.GetComponent<Rigidbody>().velocity = CarManager.Instance.transform.right * 20;
        // 121 seconds is one second past the two-minute race, which matches the 02:00:00 time text
        // checked below.
        Host.Run(121, 0.5f);
        var f = Object.FindObjectOfType<RaceFinish>();
        // The win payout is half the score plus 5000, using integer division; for example, a score
        // of 1001 gives 500 + 5000 = 5500 credits.
        int s = RaceEnvironment.RaceScore, w = s / 2 + 5000;
        Assert.True(s >= 1000);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal((s + " pts.", w + " Cr.", "02:00:00"), (f.ScoreTxt.text, f.CreditsTxt.text, f.TimeTxt.text));
        // On a win the image field named LoseImg holds the win sprite, so the same image serves
        // both outcomes.
        Assert.Same(f.WinPref, f.LoseImg.sprite);
        Assert.False(f.DoubleBtn.activeSelf);
        // The new-item popup for the secret car is absent at first and only appears after further
        // frames, while its ownership flag is already set.
        Assert.False(Object.FindObjectOfType<NewItemShow>());
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<NewItemShow>()));
        Assert.Equal(1, Pref("Car_ID_2_Owned_State"));
        f.Exit();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "main_menu"));
        // The balance starts at 20000. The win payout must show up both in memory and in prefs,
        // and the first stage must be marked complete.
        Assert.Equal((20000 + w, 20000 + w, 1), (Money, Pref("Player_Money"), Pref("Challenge_1_Complete_state")));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LoseShowsLoseAndPaysRaceCreditsOnly()
    {
        Go(0);
        // A score of 999 ends in a loss, while the win tests use scores of 1000 and more.
        var f = Fin(999, 400);
        Assert.True(f.LoseObj.activeSelf && !f.WinObj.activeSelf && f.DoubleBtn.activeSelf);
        Assert.NotSame(f.WinPref, f.LoseImg.sprite);
        Assert.Equal(("999 pts.", "400 Cr.", "02:00:00"), (f.ScoreTxt.text, f.CreditsTxt.text, f.TimeTxt.text));
        f.Restart();
        Host.Run(1.5f);
        // A loss followed by Restart pays only the 400 race credits on top of 20000, and it sets
        // neither the completion flag nor the secret car.
        Assert.Equal((20400, 0, 0), (Money, Pref("Challenge_1_Complete_state"), Pref("Car_ID_2_Owned_State")));
        Assert.False(Object.FindObjectOfType<NewItemShow>());
    }

    [Fact]
    public void NormalWinUnhidesSecretWheel()
    {
        Go(1);
        // A score of 2000 on the normal stage wins, unhides wheel 1 and later leaves 28000, an
        // 8000 payout.
        var f = Fin(2000, 0);
        Assert.Same(f.WinPref, f.LoseImg.sprite);
        Assert.False(GameManager.Instance.WheelsList[1].GetHide());
        f.Exit();
        Host.Run(0.2f);
        Assert.Equal((28000, 1), (Money, Pref("Challenge_1_Normal_Complete_state")));
    }

    /// <summary>
    /// k is the expected multiplier on the 1500 credits. The second DoubleMoney call with a
    /// finished ad shows that the first attempt uses up doubling. After a finished ad the credits
    /// stay doubled once (3000, not 6000), and after a skipped or failed ad they stay at 1500.
    /// </summary>
    [Theory]
    [InlineData(ShowResult.Finished, 2)]
    [InlineData(ShowResult.Skipped, 1)]
    [InlineData(ShowResult.Failed, 1)]
    public void HardDoublesOnlyAfterFinishedAd(ShowResult r, int k)
    {
        Go(2);
        var f = Fin(3000, 1500);
        Assert.True(f.DoubleBtn.activeSelf);
        Ads.NextResult = r;
        f.DoubleMoney();
        Host.Run(0.2f);
        Ads.NextResult = ShowResult.Finished;
        f.DoubleMoney();
        Host.Run(2);
        Assert.Equal(1500 * k + " Cr.", f.CreditsTxt.text);
        f.Exit();
        Host.Run(0.2f);
        Assert.Equal((20000 + 1500 * k, 1), (Money, Pref("Challenge_1_Hard_Complete_state")));
    }

    [Fact]
    public void ReplayOwnDrive()
    {
        Menu();
        Race(1);
        // The race is shortened to 2 seconds. The 44 frames of 0.05 s each (2.2 s) outlast it, and
        // they move the car one unit along x per frame, so the recording holds rising x positions.
        RaceEnvironment.TimeSeconds = 2;
        RaceEnvironment.RaceCredits = 300;
        var car = CarManager.Instance.transform;
        for (int i = 0; i < 44; i++) { car.position = new Vector3(i, 0, 0); Host.Frame(0.05f); }
        Object.FindObjectOfType<RaceFinish>().Replay();
        Host.Frame();
        // Choosing Replay still pays the 300 race credits.
        Assert.Equal(20300, Money);
        Assert.False(GameGUI.Instance.gameObject.activeSelf);
        // During replay the car keeps its transform but gives up physics, collider and driving
        // control to a GhostRacer component.
        Assert.True(car.GetComponent<GhostRacer>() && !car.GetComponent<Rigidbody>() && !car.GetComponent<Collider>() && !car.GetComponent<RCC_CarControllerV3>());
        Assert.Same(car, DroneCamera.Instance.Target);
        var ui = UIReplay.Instance;
        var rr = RaceRecorder.Instance;
        var p = rr.PlayList;
        Assert.Equal(p[0].Pos, car.position);
        ui.Play();
        Host.Run(0.5f);
        Assert.True(car.position.x > p[0].Pos.x + 3);
        ui.Pause();
        Assert.Equal(0, Time.timeScale);
        // Setting the slider to 0.5 and calling VideoPos jumps to entry Count/2 of the play list.
        ui.Video.value = 0.5f;
        ui.VideoPos();
        Assert.Equal(p[p.Count / 2].Pos, car.position);
        ui.Play();
        Host.Run(3);
        Assert.True(car.position.x > p[p.Count - 3].Pos.x);
        // A private field is read by reflection to show that the drone camera kept orbiting during
        // playback.
        Assert.True((float)typeof(DroneCamera).GetField("orbitTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DroneCamera.Instance) > 0);
        ui.Exit();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "main_menu"));
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// LoadRecord is an enumerator; draining it here makes loading finish before the next
    /// assertion.
    /// </summary>
    static void Load(RaceRecorder r, string f) { var e = r.LoadRecord(f); while (e.MoveNext()) ; }

    [Fact]
    public void RecordFileRoundTripAndShortOrMissingRecords()
    {
        Menu();
        var c = CarManager.Instance;
        c.Wheel_ID = 2; c.Paint_ID = 1;
        PlayerPrefs.SetString("CurentName", "Bob");
        RaceEnvironment.RaceScore = 777;
        var rr = RaceRecorder.Instance;
        // Side is 1 when saving but reads back as -1 after loading, as the tuple below pins.
        RaceRecorder.Side = 1;
        var q = Quaternion.Euler(10, 90, 0);
        // The large z of 3e5 checks that wide coordinates round-trip exactly. The second, default
        // entry checks that the light and smoke flags are stored per entry.
        var l = new List<RaceRecorder.RecPos> { new() { Pos = new Vector3(1.25f, -2, 3e5f), Rot = q, dt = 25, Smoke = true }, new() { BreakLight = true } };
        string fn = Path.Combine(Data, "r");
        rr.SaveRecord(l, fn);
        Load(rr, fn);
        Assert.True(rr.HasRec);
        Assert.Equal((777, "Bob", -1, 0, 2, 1), (rr.Scores, rr.Name, RaceRecorder.Side, rr.CarId, rr.WheelId, rr.PaintId));
        var p = rr.PlayList;
        Assert.Equal((2, l[0].Pos, (byte)25, true, false, true), (p.Count, p[0].Pos, p[0].dt, p[0].Smoke, p[0].BreakLight, p[1].BreakLight));
        // The rotation only has to match within 1.5 degrees, while position and dt must come back
        // exactly.
        Assert.InRange(Quaternion.Angle(q, p[0].Rot), 0, 1.5f);
        // Both a missing file and a zero-length file leave HasRec false rather than throwing.
        Load(rr, fn + "x");
        Assert.False(rr.HasRec);
        File.WriteAllBytes(fn, new byte[0]);
        Load(rr, fn);
        Assert.False(rr.HasRec);
        rr.SaveRecord(l.GetRange(0, 1), fn);
        Load(rr, fn);
        Add<RCC_Skidmarks>("Skid");
        var g = Object.Instantiate(Resources.Load<GameObject>("DL_Cars/Car_ID_0"));
        rr.GetReady(g);
        rr.PlayRec();
        Host.Run(0.5f);
        // After half a second of playback, a one-entry record places the freshly spawned car
        // exactly at its single stored position.
        Assert.Equal(l[0].Pos, g.transform.position);
        Assert.Empty(Host.Exceptions);
    }
}

/*
 * Tests the online weekly board and ghost races against a locally started GameServer, plus failing
 * setup requests. Board builds a UI_Online with six empty rows, Send posts a score and waits for
 * its callback, Race registers and races from the board, and Finish runs the timed race out and
 * returns to the menu; each waits on server replies with Pump.
 */
using System.Net;
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : Net
{
    // A server of the test's own, so the week's board holds only this test's players.
    static GameServer.Server Own()
    {
        // Points every UserService URL at the started server's Url; callers dispose it through
        // using.
        var s = new GameServer.Server(0);
        s.Start();
        Point(s.Url);
        return s;
    }

    static UI_Online Board() => Add<UI_Online>("Online", o =>
    {
        var t = o.transform;
        o.TopList = UI("TopList", t);
        o.TopListLoading = UI("TopListLoading", t);
        o.PlayBtn = UI("Play", t);
        o.Error = UI("Error", t);
        o.VerError = UI("VerError", t);
        // VerError and PrizeImage start hidden so the test can wait for them to show; WeekNom
        // holds a format the board fills with the week number.
        o.VerError.SetActive(false);
        o.Loading = UI("Loading", t);
        o.WeekNom = Txt("Week", t);
        o.WeekNom.text = "Week {0}";
        o.PrizeImage = UI("Prize", t).AddComponent<Image>();
        o.PrizeImage.gameObject.SetActive(false);
        o.StartUI = Resources.Load<GameObject>("Prefabs/ChallengeUI");
        o.LoadingPref = Resources.Load<GameObject>("Prefabs/Loading");
        for (int i = 0; i < 6; i++)
            Add<UI_Online_Line>("Line", l =>
            {
                var r = l.transform;
                l.Nom = Txt("Nom", r);
                l.Name = Txt("Name", r);
                l.Score = Txt("Score", r);
                l.Me = UI("Me", r);
                l.View = UI("View", r).AddComponent<Button>();
                l.Race = UI("Race", r).AddComponent<Button>();
                l.Platform = new[] { UI("iOS", r), UI("Android", r), UI("PC", r) };
            }, o.TopList.transform);
    });

    static void Send(int score)
    {
        bool ok = false;
        UserService.OnSendTrack = () => ok = true;
        UserService.Instance.SendTrack(score, "");
        // Pumps frames until the send callback fires.
        Assert.True(Pump(() => ok));
    }

    [Fact]
    public void WeeklyBoardRowsPrizeBonusAndVersion()
    {
        Menu();
        using var s = Own();
        string wk = GameServer.Server.WeekOf(DateTime.Today).ToString();
        // track is the current week number, so scores go to this week's board.
        UserService.track = wk;
        Reg("Ann");
        Send(500);
        // Ann sends with the default platform, Bob on iPhone, Cy on Android with no score; Cy is
        // the current player.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Reg("Bob");
        Send(900);
        string bob = UserService.Token;
        Application.platform = RuntimePlatform.Android;
        Reg("Cy");
        var b = Board();
        Assert.True(Pump(() => b.PrizeImage.gameObject.activeSelf));
        var r = b.TopListItems;
        Assert.Equal("Week " + wk, b.WeekNom.text);
        // Rows rank by score, a player without one shows N/A and 0, and the fourth row stays
        // empty.
        Assert.Equal(new[] { "1|Bob|900", "2|Ann|500", "N/A|Cy|0", "||" }, r.Take(4).Select(x => x.Nom.text + "|" + x.Name.text + "|" + x.Score.text));
        Assert.Equal(new[] { false, false, true, false }, r.Take(4).Select(x => x.Me.activeSelf));
        Assert.Equal(new[] { true, true, false, false }, r.Take(4).Select(x => x.View.gameObject.activeSelf && x.Race.gameObject.activeSelf));
        // Platform index 0 is iOS and 1 Android, so Ann's default platform shows as Android.
        Assert.Equal(new[] { 0, 1, 1 }, r.Take(3).Select(x => Array.FindIndex(x.Platform, p => p.activeSelf)));
        Assert.DoesNotContain(r[3].Platform, p => p.activeSelf);
        Assert.True(b.PlayBtn.activeSelf);
        Assert.False(b.TopListLoading.activeSelf);
        // The prize shown is car 1's picture.
        Assert.Same(GameEnvironment.GetCarByIdx(1).CarPic, b.PrizeImage.sprite);
        // a board without the player's row: start races the last row, here empty and without a ghost
        UI_Online.MeTopIdx = -1;
        b.BtnStart();
        Assert.True(Pump(() => b.Error.activeSelf));

        // next week: Bob, first last week, gets the prize car
        s.Today = () => DateTime.Today.AddDays(7);
        // Reopening the board with Bob's token gives car 1 owned and a NewItemShow; the new week's
        // board has no scores yet, so row one reads N/A.
        UserService.Token = bob;
        b.BtnClose();
        Host.Frame();
        Assert.Equal(0, MyPlayerPrefs.GetInt("Car_ID_1_Owned_State"));
        b = Board();
        Assert.True(Pump(() => UnityEngine.Object.FindObjectOfType<NewItemShow>()));
        Assert.Equal(1, MyPlayerPrefs.GetInt("Car_ID_1_Owned_State"));
        Assert.Equal("N/A", b.TopListItems[0].Nom.text);

        Application.version = "0.5";
        b.BtnClose();
        Host.Frame();
        b = Board();
        // An older app version shows the version error, not the general one.
        Assert.True(Pump(() => b.VerError.activeSelf));
        Assert.False(b.Error.activeSelf);
        Assert.Empty(Host.Exceptions);
        b.BtnClose();
        Host.Frame();
        b = Board();
        Host.Frame();
        // a bonus that is not a car
        UserService.OnGetTopList(new[] { new UserService.TopListItem { UserId = 3, I_am = true, Bonus = "Credits_500" }, new UserService.TopListItem { UserId = 1, score = 500, name = "Ann" } });
        // Feeding the reply directly: a non-car bonus still lets the rows fill.
        Assert.Equal("Ann", b.TopListItems[1].Name.text);
    }

    [Fact]
    public void RaceGhostsOnlineThenWatchOne()
    {
        Menu();
        using var s = Own();
        Race("Ann", 700);
        // Ann races first with no ghost; Bob's race then plays Ann's recording.
        Assert.Null(RaceRecorder.Instance.PlayRacer);
        Finish();
        Race("Bob", 900);
        Assert.Equal("Ann", RaceRecorder.Instance.Name);
        Assert.True(RaceRecorder.Instance.PlayRacer);
        Finish();

        var b = Board();
        Assert.True(Pump(() => !b.TopListLoading.activeSelf));
        Assert.Equal("2|Ann|700", b.TopListItems[1].Nom.text + "|" + b.TopListItems[1].Name.text + "|" + b.TopListItems[1].Score.text);
        // View on Ann's row opens her recorded run: the drone camera follows the ghost, no player
        // car exists, the race GUI is hidden, and every audio source but the drone's is muted.
        b.TopListItems[1].View.onClick.Invoke();
        Assert.True(Pump(() => RaceEnvironment.OpenOnline));
        Host.Frame();
        Host.Frame();
        var d = DroneCamera.Instance;
        Assert.Same(RaceRecorder.Instance.PlayRacer.transform, d.Target);
        Assert.Equal("Ann", RaceRecorder.Instance.Name);
        Assert.False(CarManager.Instance);
        Assert.False(GameGUI.Instance.gameObject.activeSelf);
        Assert.Equal(1, d.PlaySound.pAS.volume);
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a != d.PlaySound.pAS), a => Assert.Equal(0, a.volume));
        Assert.Empty(Host.Exceptions);
    }

    // Registers, opens the board and races the row above (the own row when first), to the timed end.
    static void Race(string name, int score)
    {
        Reg(name);
        var b = Board();
        Assert.True(Pump(() => !b.TopListLoading.activeSelf));
        b.BtnStart();
        Assert.True(Pump(() => ChallengeSetup.Instance));
        Assert.Same(UserService.Instance.OnlineSetup, ChallengeSetup.Instance.Race);
        ChallengeSetup.Instance.StartBtn();
        Assert.True(Pump(() => RaceEnvironment.isStart));
        // The score is set only after the race has started.
        RaceEnvironment.RaceScore = score;
    }

    static void Finish()
    {
        // 61 s in 0.1 s steps runs past the timed end; each player here reaches position 1.
        Host.Run(61, .1f);
        var f = OnlineFinish.Instance;
        Assert.True(Pump(() => f.PlayBtn.activeSelf));
        Assert.Equal("New position 1", f.NewPosition.text);
        f.GetComponent<RaceFinish>().Exit();
        Assert.True(Pump(() => UI_Pnl_Top.Instance));
    }

    [Fact]
    public void SetupRequestFailsOnClosedPortAndTimesOut()
    {
        Menu();
        var errs = new List<string>();
        UserService.OnError += errs.Add;
        // FreePort gives a port with no listener, so the connection is refused and UserService
        // reports AU.Err.Server.
        Point("http://127.0.0.1:" + GameServer.Server.FreePort() + "/");
        UserService.Instance.LoadOnLineSetup(39);
        Assert.True(Pump(() => errs.Count > 0));
        Assert.Equal(new[] { "AU.Err.Server" }, errs);
        Assert.Null(UserService.Instance.OnlineSetup);
        // A listener that takes connections into its backlog but never answers; after 5.2 s of
        // frames the request ends with a timeout error and no setup callback.
        var mute = new TcpListener(IPAddress.Loopback, 0);
        mute.Start();
        Point("http://127.0.0.1:" + ((IPEndPoint)mute.LocalEndpoint).Port + "/");
        bool done = false;
        UserService.OnGetOnlineSetup += () => done = true;
        UserService.Instance.LoadOnLineSetup(39);
        Host.Run(5.2f, 0.1f);
        mute.Stop();
        Assert.Equal("Time out error :(", errs[1]);
        Assert.Null(UserService.Instance.OnlineSetup);
        Assert.False(done);
    }
}

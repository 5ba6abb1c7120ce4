/*
 * Tests the account panel against a server reached through UserService: registering, logging in,
 * restoring, the validation errors, cloud save and restore of preferences, and dropping a rejected
 * token. The Net helpers fill fields through their change handlers, press buttons and pump frames
 * until the panel closes or shows an error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Shared by AccountTests and OnlineTests: the account panel and a pump for server replies.
public abstract class Net : World
{
    // Frames of 0.02 s (real-time waits count them) 5 ms apart, so server replies arrive, until c holds.
    protected static bool Pump(Func<bool> c)
    {
        // The condition is checked before each frame, so one already true returns at once; after
        // 15 s of wall-clock time it gives up with false, which callers turn into a failed assert.
        for (var w = Stopwatch.StartNew(); !c(); Host.Frame())
        {
            if (w.ElapsedMilliseconds > 15000) return false;
            Thread.Sleep(5);
        }
        return true;
    }

    protected static void Point(string url)
    {
        // Rewrites every public UserService field whose name begins with Url to url plus the rest
        // of the name in lower case; a field named UrlLogin would become url + "login".
        foreach (var f in typeof(UserService).GetFields())
            if (f.Name.StartsWith("Url")) f.SetValue(UserService.Instance, url + f.Name.Substring(3).ToLower());
    }

    protected static UI_Pnl_Register Panel()
    {
        UI_Pnl_Top.Instance.Login();
        Host.Frame();
        return UnityEngine.Object.FindObjectOfType<UI_Pnl_Register>();
    }

    /// <summary>
    /// A null argument skips that field; each text set is followed by its change handler, which
    /// writing text does not call. tab picks the EMail and Pass entry: 0 register, 1 login, 2
    /// restore.
    /// </summary>
    protected static void Fill(UI_Pnl_Register p, int tab, string name, string email, string pw)
    {
        if (name != null) { p.Name.text = name; p.OnNameChange(); }
        if (email != null) { p.EMail[tab].text = email; p.OnEmailChange(); }
        if (pw != null) { p.Pass[tab].text = pw; p.OnPasswordChange(); }
    }

    protected static string Reg(string name, string pw = "pw")
    {
        var p = Panel();
        // A fresh Guid in "N" form (32 hex digits) keeps each email unique across runs against the
        // same server.
        string e = name + Guid.NewGuid().ToString("N") + "@x.io";
        Fill(p, 0, name, e, pw);
        p.BtnRegister();
        // A destroyed panel compares false, so the register step counts as done once the panel
        // closes itself.
        Assert.True(Pump(() => !p));
        return e;
    }

    protected static void LogIn(string e, string pw = "pw")
    {
        var p = Panel();
        p.BtnLoginTab();
        Fill(p, 1, null, e, pw);
        p.BtnLogin();
        Assert.True(Pump(() => !p));
    }
}

public class AccountTests : Net
{
    [Fact]
    public void RegisterLoginRestore()
    {
        Menu();
        // Console output is captured while Debug logging is on, so the check below can show the
        // token is never written to the log.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        UnityEngine.Debug.Enabled = true;
        string e = Reg("Ace", "secret");
        Console.SetOut(console);
        UnityEngine.Debug.Enabled = false;
        Assert.NotEmpty(UserService.Token);
        Assert.DoesNotContain(UserService.Token, log.ToString());
        Assert.Equal(UserService.Token, PlayerPrefs.GetString("Token"));
        Assert.False(PlayerPrefs.HasKey("CurentPassword"));
        Assert.Equal("Ace", UI_Pnl_Top.Instance.PilotName.text);
        // With saved prefs cleared the pilot name falls back to Anonymous, so the name shown comes
        // from stored data.
        MyPlayerPrefs.DeleteAll();
        UI_Pnl_Top.Instance.UpdatePilot();
        Assert.Equal("Anonymous", UI_Pnl_Top.Instance.PilotName.text);
        PlayerPrefs.SetString("CurentPassword", "secret"); // kept by an earlier version
        LogIn(e, "secret");
        Assert.NotEmpty(UserService.Token);
        Assert.Equal(UserService.Token, PlayerPrefs.GetString("Token"));
        // Logging in removes the leftover password key as well as saving the token.
        Assert.False(PlayerPrefs.HasKey("CurentPassword"));
        Assert.Equal("Ace", UI_Pnl_Top.Instance.PilotName.text);
        var p = Panel();
        p.BtnRestoreTab();
        Fill(p, 2, null, e, null);
        p.BtnRestore();
        Assert.True(Pump(() => !p));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void RegisterLoginRestoreErrors()
    {
        Menu();
        Reg("Ace");
        var p = Panel();
        // Clears the tab's error text, runs the action, waits for new text, then checks it and
        // that only this tab's error box (two parents up) is shown.
        void Is(int tab, Action a, string msg)
        {
            p.ObjError[tab].text = "";
            a();
            Assert.True(Pump(() => p.ObjError[tab].text != ""));
            Assert.Equal(msg, p.ObjError[tab].text);
            for (int i = 0; i < 3; i++) Assert.Equal(i == tab, p.ObjError[i].transform.parent.parent.gameObject.activeSelf);
        }
        Action reg = p.BtnRegister;
        Is(0, () => { Fill(p, 0, "", null, "pw"); reg(); }, "Enter pilot name!");
        // Names over 16 characters fail; 16 passes, so the next case reaches the password check,
        // where the limit is 30.
        Is(0, () => { Fill(p, 0, new string('n', 17), null, null); reg(); }, "AU.Err.Name");
        Is(0, () => { Fill(p, 0, new string('n', 16), null, ""); reg(); }, "AU.Err.Password");
        Is(0, () => { Fill(p, 0, null, null, new string('p', 31)); reg(); }, "AU.Err.Password");
        // the email of the account made above, kept by the panel
        Is(0, () => { Fill(p, 0, null, null, new string('p', 30)); reg(); }, "AU.Err.7");
        p.BtnLoginTab();
        Is(1, () => { Fill(p, 1, null, null, ""); p.BtnLogin(); }, "AU.Err.Password");
        Is(1, () => { Fill(p, 1, null, null, "wrong"); p.BtnLogin(); }, "AU.Err.4");
        p.BtnRestoreTab();
        Is(2, () => { Fill(p, 2, null, "nobody@x.io", null); p.BtnRestore(); }, "AU.Err.4");
        Assert.True(p);
        Assert.Equal("Ace", UI_Pnl_Top.Instance.PilotName.text);
    }

    [Fact]
    public void CloudSaveRestoresPrefsAndRejectedSessionIsDropped()
    {
        Menu();
        int up = 0;
        UserService.OnChange += d => up++;
        string e = Reg("Cloud");
        Assert.True(Pump(() => up == 1)); // the upload made on registering
        MyPlayerPrefs.SetString("Gas_setPOS", "1");
        MyPlayerPrefs.SetInt("ShowCount", 3);
        GameManager.Instance.Player_Money = 777;
        GameManager.Instance.Save_Game(); // uploads through UI_Pnl_Top.SaveData
        Assert.True(Pump(() => up == 2));
        MyPlayerPrefs.SetFloat("MusicVolume", .25f);
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // Only the upload made during the pause runs under a comma culture; reading .25 back after
        // login shows the float survives it.
        CultureInfo.CurrentCulture = comma; // a device that writes 0,25
        Host.ApplicationPause(true); // going to the background uploads too
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.True(Pump(() => up == 3));
        // a fresh data folder on another device
        MyPlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("Gas_setPOS", "9");
        PlayerPrefs.SetInt("ShowCount", 1);
        GameManager.Instance.Player_Money = 0;
        LogIn(e);
        Assert.Equal(777, GameManager.Instance.Player_Money);
        Assert.Equal(.25f, MyPlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal(.25f, GameEnvironment.MusicVolume);
        Assert.False(PlayerPrefs.HasKey("Gas_setPOS"));
        Assert.False(PlayerPrefs.HasKey("ShowCount"));

        PlayerPrefs.SetString("Token", "bad");
        Restart();
        Assert.Equal("bad", UserService.Token);
        UserService.Instance.GetUserData();
        Assert.True(Pump(() => UserService.Token == ""));
        Assert.Equal("", PlayerPrefs.GetString("Token", "?"));
        Restart();
        Assert.Equal("", UserService.Token);
        Assert.Equal("Anonymous", UI_Pnl_Top.Instance.PilotName.text);
        Assert.Empty(Host.Exceptions);
    }

    static void Restart()
    {
        var t = UI_Pnl_Top.Instance;
        GameEnvironment.LoadLevel("main_menu", "", null);
        // Waits for a new top panel, different from the old one, so startup code has run again
        // with what PlayerPrefs now holds.
        Assert.True(Pump(() => UI_Pnl_Top.Instance && UI_Pnl_Top.Instance != t));
    }
}

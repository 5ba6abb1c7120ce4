/*
 * Covers menu-side UI behaviour. This includes photo mode with its temporary camera, watermark
 * choice and share count, and the orbit camera's handling of mouse drag, scroll, roll, pan and
 * touch swipe. It also includes banner scheduling driven by the ShowCount counter and ad results,
 * the rate prompt, the yes/no dialog, the countdown timer, and several small components. The tests
 * set Input, Application and Screen values directly and step frames with explicit times to check
 * timing rules.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using O = UnityEngine.Object;

public class UiTests : World
{
    [Fact]
    public void PhotoMode()
    {
        Menu();
        var cam = Camera.main;
        var pref = new GameObject("ShotCam");
        pref.AddComponent<ScreenShotCamera>();
        Host.MakeAsset(pref);
        var wm = new[] { new Texture2D(), new Texture2D(), new Texture2D(), new Texture2D() };
        var hud = UI("Hud");
        var snd = Add<PlaySound>("Foto", p => { p.Sound = new[] { new AudioClip { length = 1 } }; p.PlayOnStart = false; });
        var ss = Add<ScreenShot>("Shot", s => { s.CamPrefab = pref; s.ExitBtn = UI("Exit"); s.CamBtn = UI("Cam"); s.HideObj = new[] { hud }; s.WaterMark = wm; s.FotoSound = snd; s.pause = true; });
        // The first press enters photo mode. It stops time, hides the HUD, spawns the shot camera
        // at the car, parents the main camera to it and clears the menu camera transform.
        ss.CameraBtn();
        Host.Frame();
        var cc = O.FindObjectOfType<ScreenShotCamera>().transform;
        Assert.Equal(0, Time.timeScale);
        Assert.False(hud.activeSelf);
        Assert.Equal(CarManager.Instance.transform.position, cc.position);
        Assert.Same(cc, cam.transform.parent);
        Assert.Null(Menu_Manager.Instance.Menu_Camera_Transform);
        int k = 0, sw = Screen.currentResolution.width;
        foreach (int w in new[] { 800, 1280, 1500, 1920 })
        {
            GameEnvironment.StartRes = new Resolution { width = w, height = 600 };
            ss.CameraBtn();
            // Each later press takes a shot. Start widths of 800, 1280, 1500 and 1920 select
            // watermarks 0 to 3 in order, and the screen is switched to that width for the shot.
            Assert.Same(wm[k++], NativeShare.Instance.LastWaterMark);
            Assert.Equal(w, Screen.currentResolution.width);
            Assert.False(ss.CamBtn.activeSelf || ss.ExitBtn.activeSelf);
            Assert.True(snd.pAS.isPlaying);
            Host.Frame(0.1f);
            Assert.False(ss.CamBtn.activeSelf);
            Host.Frame(0.15f);
            // The buttons stay hidden for more than 0.1 s but come back within 0.25 s of a shot.
            Assert.True(ss.CamBtn.activeSelf && ss.ExitBtn.activeSelf);
        }
        Assert.Equal(4, NativeShare.Instance.ShareCount);
        // Four shots were shared, and afterwards the resolution is back at its width from before
        // photo mode.
        Assert.Equal(sw, Screen.currentResolution.width);
        ss.Exit();
        Host.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.True(hud.activeSelf);
        Assert.False(cc);
        Assert.Null(cam.transform.parent);
        Assert.Same(cam, Camera.main);
        // Exit reverses every step of entering: time runs, the HUD shows, the shot camera is
        // destroyed and the main camera is unparented and handed back to the menu.
        Assert.Same(cam.transform, Menu_Manager.Instance.Menu_Camera_Transform);
        ss.CameraBtn();
        Host.Frame();
        Assert.Same(O.FindObjectOfType<ScreenShotCamera>().transform, cam.transform.parent);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CameraOrbitZoomSwipe()
    {
        Menu();
        Application.platform = RuntimePlatform.WindowsPlayer;
        var t = Add<CameraController>("Orbit", x => x.gameObject.AddComponent<Swipe>()).transform;
        Host.Frame();
        Input.mouseButtons[0] = true;
        Input.mousePosition = new Vector3(100, 100, 0);
        Host.Frame();
        Input.mousePosition += new Vector3(Screen.width / 4, -Screen.height, 0);
        Host.Frame();
        // Dragging a quarter of the screen width gives 22.5 degrees of yaw, so the full width is
        // 90. Dragging the full height down gives 45 degrees of pitch.
        Assert.Equal(45, t.eulerAngles.x, 2);
        Assert.Equal(22.5, t.eulerAngles.y, 2);
        Input.mousePosition += new Vector3(0, 2 * Screen.height, 0);
        Host.Frame();
        // A further upward drag of twice the height stops the pitch at 0 instead of going
        // negative.
        Assert.Equal(0, Mathf.DeltaAngle(0, t.eulerAngles.x), 2);
        Input.mouseButtons[0] = false;
        foreach (var (s, f) in new[] { (10f, 45f), (100f, 10f), (-1000f, 120f) })
        {
            Input.mouseScrollDelta = new Vector2(0, s);
            Host.Frame();
            // Scrolling changes the field of view within limits of 10 and 120 degrees. For
            // example, a scroll of -1000 lands on 120.
            Assert.Equal(f, Camera.main.fieldOfView, 2);
        }
        Input.mouseScrollDelta = Vector2.zero;
        Transform ct = Camera.main.transform;
        Menu_Manager.Instance.Menu_Camera_Transform = null; // as photo mode does
        Input.mouseButtons[1] = true;
        Host.Frame();
        Input.mousePosition += new Vector3(100, 0, 0);
        Host.Frame();
        float z = ct.eulerAngles.z;
        // Dragging 100 pixels with the right button rolls the camera by 10 degrees.
        Assert.Equal(10, z, 2);
        (Input.mouseButtons[1], Input.mouseButtons[2]) = (false, true);
        Host.Frame();
        Host.Frame();
        Assert.Equal(z, ct.eulerAngles.z, 2); // panning after a roll rolls no further
        Input.mouseButtons[2] = false;
        float y = t.eulerAngles.y;
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(100, 500) } };
        Host.Frame(0.1f);
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(100 + Screen.width / 8, 500) } };
        Host.Frame(0.1f);
        Input.touches = new Touch[0];
        // A quick swipe of an eighth of the screen width in 0.1 s turns the yaw by more than 5
        // degrees.
        Assert.True(t.eulerAngles.y > y + 5);
        Host.Run(1f);
        y = t.eulerAngles.y;
        Host.Run(0.5f);
        // After a second of coasting, the swipe's turn has fully stopped.
        Assert.Equal(y, t.eulerAngles.y);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BannersRateAndDialog()
    {
        Menu();
        // Builds a banner prefab that opens its own link, carries a Russian sprite and is enabled
        // only on Android.
        GameObject Ban(string n)
        {
            var g = new GameObject(n);
            var b = g.AddComponent<UI_Pnl_Baner>();
            (b.Anim, b.URL, b.OnYes, b.Img, b.Rus, b.EnablePlatform) = (g.AddComponent<Animator>(), "http://" + n, new UnityEvent(), g.AddComponent<Image>(), new Sprite(), new[] { RuntimePlatform.Android });
            Host.MakeAsset(g);
            return g;
        }
        // Banner A is tied to show count 2 and banner B to show count 3.
        ShowBanner Show() => Add<ShowBanner>("SB", s => s.list = new[] { new BannerCount { Count = 2, Prefab = Ban("A") }, new BannerCount { Count = 3, Prefab = Ban("B") } });
        Show();
        Host.Run(0.1f);
        PlayerPrefs.SetInt("ShowCount", 2);
        Ads.NextResult = ShowResult.Finished;
        Show();
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("B(Clone)"));
        // With ShowCount at 2 and a finished ad, banner B does not appear and the counter stays at
        // 2.
        Assert.Equal(2, PlayerPrefs.GetInt("ShowCount", 0));
        Ads.NextResult = ShowResult.Failed;
        Application.systemLanguage = SystemLanguage.Russian;
        Show();
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("A(Clone)"));
        var b = GameObject.Find("B(Clone)").GetComponent<UI_Pnl_Baner>();
        Assert.Same(b.Rus, b.Img.sprite);
        // After a failed ad the counter moves to 3, so banner B is shown, using its Russian sprite
        // because the system language is Russian.
        Assert.Equal(3, PlayerPrefs.GetInt("ShowCount", 0));
        int yes = 0;
        b.OnYes.AddListener(() => yes++);
        b.Yes();
        Assert.Equal("http://B", Application.LastOpenedURL);
        Assert.Equal(1, yes);
        Host.Run(0.9f);
        Assert.True(b);
        Host.Run(0.2f);
        // Yes opens the link and fires OnYes, and the banner is destroyed between 0.9 and 1.1 s
        // later.
        Assert.False(b);
        Application.platform = RuntimePlatform.IPhonePlayer;
        Show();
        Host.Run(0.1f);
        Assert.Null(GameObject.Find("B(Clone)"));
        // On iPhone, banner B is not shown because it is enabled only for Android, but the counter
        // still advances to 4.
        Assert.Equal(4, PlayerPrefs.GetInt("ShowCount", 0));

        foreach (var (pf, store) in new[] { (RuntimePlatform.Android, "https://play.google.com/"), (RuntimePlatform.IPhonePlayer, "https://apps.apple.com/") })
        {
            Application.platform = pf;
            RateUs.Show(2);
            var r = O.FindObjectOfType<RateUs>();
            Assert.Equal("RateUs_2", r.Img.sprite.name);
            Host.Frame();
            Assert.False(r.Panel.activeSelf);
            Host.Run(1.2f, 0.1f);
            // The rate panel is hidden after the first frame and appears, animated, within 1.2 s.
            Assert.True(r.Panel.activeSelf && r.Anim.enabled);
            r.Rate();
            Assert.Equal(pf == RuntimePlatform.Android ? r.AndroidRate : r.iOsRate, Application.LastOpenedURL);
            Assert.StartsWith(store, Application.LastOpenedURL);
            Host.Frame();
            // Rate opens the store link for the current platform and then closes the prompt.
            Assert.False(r);
        }
        Application.isMobilePlatform = false;
        RateUs.Show(0);
        // Off mobile, RateUs.Show creates nothing.
        Assert.Null(O.FindObjectOfType<RateUs>());

        var d = UI_Dialog_YesNo.Show();
        d.OnYes.AddListener(() => yes++);
        d.Yes();
        Host.Frame();
        // The yes counter carries over from the banner, so 2 means the dialog's listener fired
        // once.
        Assert.Equal(2, yes);
        Assert.False(d);
        d = UI_Dialog_YesNo.Show();
        d.No();
        Host.Frame();
        Assert.False(d);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Gives each timer a text field, an empty zero-time text, no blink objects and an empty end
    /// event before the test-specific setup runs.
    /// </summary>
    UI_Timer Timer(string n, Action<UI_Timer> f) => Add<UI_Timer>(n, u => { u.TimeString = Txt(n); u.ZeroTime = ""; u.blink = new GameObject[0]; u.EndCount = new UnityEvent(); f(u); });

    [Fact]
    public void TimerCountsDownAndEnds()
    {
        int ends = 0, adds = 0;
        var bl = UI("Blink");
        var a = Timer("A", u => { u.blink = new[] { bl }; u.DelOnEnd = true; (u.Hours, u.Minutes, u.Seconds) = (26, 3, 4); u.EndCount.AddPersistentListener(() => ends++); });
        var c = Timer("C", u => { u.sec = false; u.EndCount.AddListener(() => adds++); });
        Host.Frame();
        // 26 hours are split into a day and 2 hours, so 26:03:04 reads as 1 d 02:03:0x.
        Assert.StartsWith("1 d 02:03:0", a.TimeString.text);
        c.ReStart(0, 0, 3700);
        Assert.Equal((1, 1, 40), (c.Hours, c.Minutes, c.Seconds));
        // ReStart normalises 3700 s to 1 h 1 min 40 s; with seconds hidden, the text reads 01:02.
        Assert.Equal("01:02", c.TimeString.text);
        Host.Run(0.6f, 0.1f);
        // A blink object goes inactive within 0.6 s while the timer counts.
        Assert.False(bl.activeSelf);
        a.ReStart(0, 0, 1);
        c.ReStart(0, 0, 1);
        Host.Frame(0.2f);
        Assert.True(Host.RunUntil(() => !a && c.Stop, 3));
        Assert.Equal((1, 0), (ends, adds));
        Assert.Equal("00:00", c.TimeString.text);
        // When A reaches zero it is destroyed (DelOnEnd) and fires its persistent listener once. C
        // stops and shows 00:00, and the blink object is active again.
        Assert.True(bl.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SmallBehaviours()
    {
        // Time scale is 0, so every timing below depends on unscaled time.
        Time.timeScale = 0;
        int n = 0;
        Add<WaitLoadingScreen>("W", x => { x.WaitTime = 1; x.OnEndWait = new UnityEvent(); x.OnEndWait.AddListener(() => n++); });
        var sp = new[] { new Sprite(), new Sprite() };
        var ra = Add<RandomActivate>("R", r => { r.Pic = UI("Pic").AddComponent<Image>(); r.Pic.gameObject.SetActive(false); r.List = sp; });
        UIImageColorLerp Lerp(bool pp) => Add<UIImageColorLerp>("L", l => { l.gameObject.AddComponent<Image>(); (l.Color1, l.Color2, l.PingPong) = (Color.red, Color.green, pp); });
        var l1 = Lerp(false);
        var l2 = Lerp(true);
        var v = new Vector3(1, 2, 3);
        var z = Add<ZeroPosOnEnable>("Z", x => x.Pos = v);
        var sl = Add<SlideIPhoneX>("S");
        var e1 = Add<EnableCameraDepthInForward>("E1").GetComponent<Camera>();
        var e2 = Add<EnableCameraDepthInForward>("E2", x => x.GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals).GetComponent<Camera>();
        Host.Run(0.9f, 0.1f);
        Assert.Equal(0, n);
        Host.Frame(0.2f);
        // The wait event fires once, after 1 s and not before.
        Assert.Equal(1, n);
        Assert.True(ra.Pic.gameObject.activeSelf);
        Assert.Contains(ra.Pic.sprite, sp);
        Assert.Equal(Color.green, l1.GetComponent<Image>().color);
        // The one-way lerp ends on green and removes itself, while the ping-pong lerp keeps
        // running.
        Assert.False(l1);
        Assert.True(l2);
        Host.Frame(0.5f);
        Assert.Equal(new Color(0.5f, 0.5f, 0), l2.GetComponent<Image>().color);
        Host.Frame(0.5f);
        // Half a second later the ping-pong colour is an even mix, and after another half second
        // it is back at red.
        Assert.Equal(Color.red, l2.GetComponent<Image>().color);
        Assert.Equal(1, n);
        Assert.Equal(v, z.transform.localPosition);
        z.transform.localPosition = Vector3.zero;
        z.gameObject.SetActive(false);
        z.gameObject.SetActive(true);
        // ZeroPosOnEnable applies its position again on every enable.
        Assert.Equal(v, z.transform.localPosition);
        Assert.False(sl);
        Assert.Equal(DepthTextureMode.Depth, e1.depthTextureMode);
        // A camera with no depth mode is set to Depth, while an existing DepthNormals setting is
        // kept.
        Assert.Equal(DepthTextureMode.DepthNormals, e2.depthTextureMode);

        Application.platform = RuntimePlatform.IPhonePlayer;
        var rec = Add<RecButton>("Rec", r => { r.gameObject.AddComponent<Button>(); r.RecIco = UI("Ico").AddComponent<Image>(); });
        var bt = rec.GetComponent<Button>();
        Host.Frame();
        Assert.Equal(rec.PauseColor, rec.RecIco.color);
        bt.onClick.Invoke();
        Assert.Equal(rec.RecordColor, rec.RecIco.color);
        Host.Run(0.6f, 0.1f);
        // On iPhone, clicking starts recording and switches to the record colour, and the icon
        // then blinks off.
        Assert.False(rec.RecIco.gameObject.activeSelf);
        bt.onClick.Invoke();
        Assert.Equal(rec.PauseColor, rec.RecIco.color);
        Assert.True(rec.RecIco.gameObject.activeSelf);
        Host.Run(0.6f, 0.1f);
        // A second click pauses recording, and the icon stays visible.
        Assert.True(rec.RecIco.gameObject.activeSelf);
        Application.platform = RuntimePlatform.Android;
        rec = Add<RecButton>("Rec2", r => r.gameObject.AddComponent<Button>());
        Host.Frame();
        // On Android the record button removes itself after a frame.
        Assert.False(rec);
        Assert.Empty(Host.Exceptions);
    }
}

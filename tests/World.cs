// Test helper: a fresh game world for each test, with the scenes' objects put in as the scenes would.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    /// <summary>
    /// Static, so a single server started by the first test's constructor serves every later World
    /// in the process; the assembly-wide switch that turns off parallel tests keeps tests from
    /// sharing it or the other static state at the same time.
    /// </summary>
    static GameServer.Server server;
    protected static string Url => server.Url;
    /// <summary>
    /// A separate folder per test instance: the "N" format writes the Guid as 32 hex digits with no
    /// dashes, so the path holds no extra separators.
    /// </summary>
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Statics of the game classes outlive a single test, so each one a test can touch is put back
    /// to a known value here before the test body runs.
    /// </summary>
    protected World()
    {
        if (server == null)
        {
            server = new GameServer.Server(GameServer.Server.FreePort());
            server.Start();
        }
        Host.Reset();
        Debug.Enabled = false;
        UserService.OnError = null; UserService.OnRegister = null; UserService.OnLogin = null; UserService.OnChange = null;
        UserService.OnGetUserData = null; UserService.OnEMailRestore = null; UserService.OnGetTopList = null;
        UserService.OnGetGhost = null; UserService.OnSendTrack = null; UserService.OnGetOnlineSetup = null;
        UserService.Token = null; UserService.track = "1";
        RaceEnvironment.Reset();
        RaceEnvironment.Setup = null; RaceEnvironment.isLoaded = RaceEnvironment.isLoading = RaceEnvironment.OpenOnline = false;
        RaceRecorder.Side = 1; RaceRecorder.dontdestroy = false; RaceRecorder.OnPlayStop = null;
        UI_Online.MeTopIdx = UI_Online.RaceTopIdx = -1; UI_Online.LastTop = null;
        CarFilter.Use = false; GameGUI.Pause = false;
        GameEnvironment.OnSetMusic = null; GameEnvironment.OnSetSFX = null;
        AudioListener.volume = 1; Ads.NextResult = ShowResult.Failed;
        Input.touches = new Touch[0]; Input.mouseButtons = new bool[3]; Input.mousePosition = Vector3.zero; Input.mouseScrollDelta = Vector2.zero;
        Screen.SetResolution(1920, 1080, true);
        Screen.resolutions = new[] { Screen.currentResolution };
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Set before MyPlayerPrefs.DeleteAll and Boot.SetHost so that both work against this
        // test's own Data folder and not a previous test's.
        Application.persistentDataPath = Data;
        MyPlayerPrefs.DeleteAll();
        Boot.SetHost(Data);
        // Scenes are loaded without their authored objects, so this handler builds the objects the
        // game code looks up, keyed on the scene name; other scene names get nothing added.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "main_menu") MenuScene();
            if (scene.name == "Track_1") RaceScene();
        };
    }

    /// <summary>
    /// Host is reset again so no host state is left for the next test, and then this test's folder
    /// is removed with everything in it.
    /// </summary>
    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(Data, true);
    }

    /// <summary>
    /// The boot scene to main_menu with the selected car shown, as the game starts.
    /// </summary>
    protected void Menu()
    {
        // The boot scene is given the test server's address, so the game's requests during startup
        // go to that server.
        Boot.PutBootScene(Url);
        Host.Run(3.1f, 0.1f);
        // Waits on the active scene rather than a fixed time; by the time it is main_menu, the
        // sceneLoaded handler has already built the menu objects that GameManager needs next.
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "main_menu");
        GameManager.Instance.Main_Menu_1st_Car_Spawn();
        Host.Frame();
    }

    /// <summary>
    /// The league menu's event button: the challenge screen of race `id`.
    /// </summary>
    protected static ChallengeSetup Open(int id)
    {
        // The league object gets its menu and prefabs before activation, because Add only turns it
        // on after this init has run.
        Add<leagueSetup>("League", l =>
        {
            l.Menu = new GameObject("League_Menu");
            l.ChallengePref = Resources.Load<GameObject>("Prefabs/ChallengeUI");
            l.LoadingPref = Resources.Load<GameObject>("Prefabs/Loading");
            l.RestrictionPref = new GameObject("Restriction");
            l.RestrictionPref.AddComponent<RestrictionPnl>();
            Host.MakeAsset(l.RestrictionPref);
        }).EventBtn(id);
        Host.Frame();
        return ChallengeSetup.Instance;
    }

    /// <summary>
    /// From the menu through a challenge screen into its race, until the race has started.
    /// </summary>
    protected void Race(int challengeId)
    {
        // The challenge screen's start button loads the race; the Track_1 handler then builds the
        // race objects, and the loop runs until RaceEnvironment reports the start.
        Open(challengeId).StartBtn();
        Host.RunUntil(() => RaceEnvironment.isStart);
    }

    /// <summary>
    /// The object stays inactive while init runs, so the component's Awake and OnEnable, which
    /// Unity delays until activation, already see the fields init set; without this they would run
    /// against empty fields.
    /// </summary>
    protected static T Add<T>(string name, Action<T> init = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent);
        T c = go.AddComponent<T>();
        init?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    protected static GameObject UI(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Adding a RectTransform replaces the plain Transform, giving the object the transform
        // type that UI components use.
        go.AddComponent<RectTransform>();
        if (parent) go.transform.SetParent(parent);
        return go;
    }

    protected static Text Txt(string name, Transform parent = null) => UI(name, parent).AddComponent<Text>();

    static void MenuScene()
    {
        Camera cam = Add<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
        new GameObject("Car_Spawn_Position");
        Add<AudioSource>("Select_Car_Sound");
        // Each Add creates a new root object unless a parent is given, so none of these menu
        // objects are nested.
        Add<Main_Menu_Controller_New>("Main_Menu_Controller", m => m.Main_Menu = UI("Main_Menu"));
        Add<Menu_Manager>("Menu_Manager", m =>
        {
            // The camera created just above is reused here, so the menu manager moves the same
            // camera that carries the MainCamera tag.
            m.Menu_Camera_Transform = cam.transform;
            m.Menu_View = new GameObject("Menu_View").transform;
            m.Car_Selection_View = new GameObject("Car_Selection_View").transform;
            m.Car_Selection_Menu = UI("Car_Selection");
            m.Deals_Screen = UI("Deals");
        });
        Add<Menu_Buttons>("Menu_Buttons", m =>
        {
            m.Select_Button = UI("Select");
            m.Select_Text = Txt("Select_Text");
            m.Buy_Button = UI("Buy");
            m.Price_Text = Txt("Price");
            // Car_Count is set to a fixed 3, so car selection in tests has three cars to cycle
            // through.
            m.Car_Count = 3;
        });
        Add<BalanceAdd>("Balance", b => b.Balance = Txt("Balance_Text"));
        Add<UI_Pnl_Top>("Top", t =>
        {
            t.PilotName = Txt("Pilot");
            t.LoginBtn = UI("Login");
            t.NoInternetObj = new[] { UI("NoInternet") };
            t.LoginPref = RegisterPref();
        });
    }

    static UI_Pnl_Register RegisterPref()
    {
        var r = UI("Register");
        // Each error text sits at Register/<tab>_Error/Box/Error, which makes three tab_Error
        // branches under the register panel.
        Text Error(string tab) => Txt("Error", UI("Box", UI(tab + "_Error", r.transform).transform).transform);
        InputField Field(string name) => UI(name, r.transform).AddComponent<InputField>();
        UI_Pnl_Register p = r.AddComponent<UI_Pnl_Register>();
        p.ObjRegister = UI("Register_Tab", r.transform);
        p.ObjLogin = UI("Login_Tab", r.transform);
        p.ObjRestore = UI("Restore_Tab", r.transform);
        p.ObjError = new[] { Error("Register"), Error("Login"), Error("Restore") };
        p.EMail = new[] { Field("Register_Email"), Field("Login_Email"), Field("Restore_Email") };
        // Only two password fields are made, one each for register and login; the restore tab gets
        // an email field and no password field.
        p.Pass = new[] { Field("Register_Pass"), Field("Login_Pass") };
        p.Name = Field("Name");
        // The built panel is passed to Host.MakeAsset and returned as the login prefab, so
        // UI_Pnl_Top has a panel to spawn when login opens.
        Host.MakeAsset(r);
        return p;
    }

    static void RaceScene()
    {
        Add<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
        Add<CarSpawn>("Start");
        Add<Drift_Score>("Drift_Score");
        Add<RCC_Skidmarks>("Skidmarks");
        Add<RCC_Camera>("RCC_Camera", c => c.pivot = new GameObject("Pivot"));
        Add<BlockActivator>("Block");
        Add<RCC>("RCC", r =>
        {
            r.CarControlUI = UI("CarControlUI");
            foreach (string name in new[] { "Gas", "Brake", "Left" })
                UI(name, r.CarControlUI.transform).transform.position = new Vector3(100, 50, 0);
            r.UICanvas = r.gameObject.AddComponent<Canvas>();
            r.Buttons = r.gameObject.AddComponent<RCC_MobileButtons>();
            // Children keep their creation order, Gas at 0, Brake at 1 and Left at 2, so
            // GetChild(2) gets the Left button; reordering the name array changes which button
            // this picks.
            r.Buttons.leftButton = r.CarControlUI.transform.GetChild(2).gameObject;
        });
        Add<GameGUI>("GameGUI", g =>
        {
            g.Top = UI("Top");
            g.ShootCamBtn = UI("ShootCam");
            g.PausePref = Resources.Load<GameObject>("Prefabs/GamePause");
            g.LoadingPref = Resources.Load<GameObject>("Prefabs/Loading");
        });
    }
}

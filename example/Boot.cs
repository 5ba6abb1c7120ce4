// The start: does the engine's part of booting the game (Unity loads the boot scene) and no more.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Boot
{
    public static void Main(string[] args)
    {
        // The data folder defaults to "save" and is resolved to a full path against the working
        // directory. It runs first so the platform values and the build list are in place before
        // any game code reads them.
        SetHost(args.Length > 1 ? args[1] : "save");
        // This is read before the boot scene's objects exist, so it reflects only what was stored
        // before this run.
        bool saved = PlayerPrefs.HasKey("Control_Type");
        PutBootScene(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
        // The menu scene's spawn point.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "main_menu") new GameObject("Car_Spawn_Position"); };
        // The sceneLoaded handler above has to be added before this wait, so the spawn point
        // already exists once main_menu is the active scene. The limit passed is 20f.
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "main_menu", 20f);
        GameManager.Instance.Main_Menu_1st_Car_Spawn();
        // One more frame lets the spawned car's Start run, and CarManager.Instance, read below, is
        // only set in Start.
        Host.Frame();
        Console.WriteLine("saved state found: " + (saved ? "yes" : "no"));
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("money: " + GameManager.Instance.Player_Money);
        Console.WriteLine("control type: " + GameManager.Instance.Control_Type);
        Console.WriteLine("selected car: " + CarManager.Instance.Car_ID + " (" + GameManager.Instance.Selected_Car_String + ")");
        Console.WriteLine("units: " + RCC_Settings.Instance.units);
    }

    /// <summary>
    /// The values the engine sets before the game's code runs, then its [RuntimeInitializeOnLoadMethod] calls.
    /// </summary>
    public static void SetHost(string dataFolder)
    {
        // These are the scene names in build order, with the boot scene first.
        Host.BuildList = new[] { "Boot", "main_menu", "Empty", "Track_1", "Track_1_Day" };
        Application.platform = RuntimePlatform.Android;
        Application.isMobilePlatform = true;
        Application.systemLanguage = SystemLanguage.English;
        Application.version = "1.23";
        Application.persistentDataPath = Path.GetFullPath(dataFolder);
        // This comes last so the initialize methods see every value set above.
        Host.CallRuntimeInitializeMethods(typeof(GameManager).Assembly);
    }

    /// <summary>
    /// The boot scene's objects with their inspector values; UserService's URLs point at the server.
    /// </summary>
    public static void PutBootScene(string server)
    {
        var gm = new GameObject("GameManager");
        // The object stays inactive while its components are added and filled in. Its Awake and
        // OnEnable then run at SetActive(true) and see the inspector values.
        gm.SetActive(false);
        GameManager g = gm.AddComponent<GameManager>();
        g.Default_Player_Money = 20000;
        g.GUISound = gm.AddComponent<AudioSource>();
        g.AL = gm.AddComponent<AudioListener>();
        g.GUIExit = new AudioClip();
        g.GUIReject = new AudioClip();
        g.GUIui = new AudioClip();
        g.Car_Colors = new[] { new Material(), new Material(), new Material() };
        // There are three wheels, priced 0, 1000 and 2000 by 1000 * i.
        g.WheelsList = new Wheel[3];
        for (int i = 0; i < g.WheelsList.Length; i++)
        {
            var model = new GameObject("Wheel_" + i);
            Host.MakeAsset(model);
            // Wheel 1 is the secret prize of a challenge.
            g.WheelsList[i] = new Wheel { Id = i.ToString(), Model = model, ShopPic = new Sprite(), Price = 1000 * i, Hide = i == 1 };
        }
        gm.SetActive(true);

        var us = new GameObject("UserService");
        // The same pattern as GameManager: all URLs are set before the object is activated.
        us.SetActive(false);
        UserService u = us.AddComponent<UserService>();
        u.UrlRegister = server + "register";
        u.UrlLogin = server + "login";
        u.UrlChange = server + "change";
        u.UrlGet = server + "get";
        u.UrlRestore = server + "restore";
        u.UrlSendTrack = server + "sendtrack";
        u.UrlGetTrack = server + "gettrack";
        u.UrlGetTopList = server + "gettoplist";
        u.UrlGetSettings = server + "getsettings";
        us.SetActive(true);

        // These objects are active at once, so their Awake runs during AddComponent with default
        // field values.
        new GameObject("MouseCursor").AddComponent<MouseCursor>();
        new GameObject("Loading_The_Game").AddComponent<Loading_The_Game>();
    }
}

/*
 * Holds game-wide settings as static fields: volumes, steering sensitivities, particle level,
 * frame rate and quality flags, and the PC resolution. Init runs on its own at startup and records
 * the starting resolution. It then sets the localization language and calls LoadSettings, which
 * reads saved values through MyPlayerPrefs and applies frame rate, resolution and antialiasing.
 * Other classes such as GamePause change the fields directly and persist them. LoadLevel swaps
 * scenes through a coroutine hosted on GameManager.Instance. It can show a loading prefab, passes
 * through an "Empty" scene and sets RaceEnvironment.isLoading and isLoaded around the loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameEnvironment
{
    #region Переменные

    /// <summary>
    /// LoadSettings replaces these defaults with saved values. GamePause sliders write GyroSens,
    /// WheelSens and ParticleSettings directly, and they are persisted later.
    /// </summary>
    public static float MusicVolume = 1.0f, SoundVolume = 1.0f, GyroSens = 1.0f, WheelSens = 1.0f;
    /// <summary>
    /// On non-mobile platforms SetPCSetting overwrites this with a value from 0.25 to 1 chosen by
    /// quality tier, replacing the saved ParticleSetting read just before.
    /// </summary>
    public static float ParticleSettings = 1.0f;
    public static bool FPSHi = true, QualityHi = true;

    /// <summary>
    /// SetMusicVolume calls this with the new volume; null means nothing is listening.
    /// </summary>
    public static SetMusic OnSetMusic = null;
    /// <summary>
    /// Backing cache for AdsPlane, filled on first access.
    /// </summary>
    private static AdsShowPlane adsPlane;

    public static PCQSettings PC_Setting;
    public static Resolution PC_Resolution;
    public static bool WinMode = false;

    /// <summary>
    /// Captured in Init before LoadSettings may halve the screen size. GamePause uses it to switch
    /// between full and half resolution.
    /// </summary>
    public static Resolution StartRes;

    public static Action<float> OnSetSFX { get; internal set; }

    #endregion

    /// <summary>
    /// GetRaceByIdx fills this from the RaceList prefab and sets it back to null before returning.
    /// </summary>
    public static List<RaceSetup> Race;

    public static AdsShowPlane AdsPlane
    {
        get
        {
            // Resources.Load returns the prefab asset, so the cached component belongs to the
            // asset rather than to a scene instance.
            if (!adsPlane)
            {
                adsPlane = Resources.Load<GameObject>("AdsShowPlane").GetComponent<AdsShowPlane>();
            }
            return adsPlane;
        }
    }

    public static string ServerVersion()
    {
        // Removes every dot and puts one back after the first character: "1.2.3" becomes "123" and
        // then "1.23". The version must contain at least one character other than a dot, or
        // Substring throws.
        string ver = Application.version;
        ver = ver.Replace(".", string.Empty);
        ver = ver.Substring(0, 1) + "." + ver.Substring(1);
        // Android gets the "$a" prefix. Every other platform, including iPhone, gets "$i".
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "$a" + ver;
            case RuntimePlatform.IPhonePlayer:
                return "$i" + ver;
            default:
                return "$i" + ver;
        }
    }

    /// <summary>
    /// With no argument the attribute runs this after the first scene has loaded.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        // Resets ShowCount whenever the stored version differs, including on first run when
        // nothing is stored yet.
        if (Application.version != PlayerPrefs.GetString("AppVer", string.Empty))
        {
            PlayerPrefs.SetInt("ShowCount", 0);
            PlayerPrefs.SetString("AppVer", Application.version);
        }

        // Read before LoadSettings, which may call Screen.SetResolution with half of this size.
        StartRes = Screen.currentResolution;
        var lenguage = SmartLocalization.LanguageManager.Instance;
        GameObject.DontDestroyOnLoad(lenguage.gameObject);
        lenguage.ChangeLanguage(SysLanguage());
        LoadSettings();

        // Удалить настройку кнопки на контроллере
        if (!PlayerPrefs.HasKey("ResetBtn"))
        {
            // Setting "ResetBtn" first makes this cleanup run once per install. It can only find
            // keys that were written or read through MyPlayerPrefs, because it walks that
            // registry.
            PlayerPrefs.SetInt("ResetBtn", 1);
            var KeyList = MyPlayerPrefs.GetKeyList();
            foreach (var k in KeyList)
            {
                // HasKey is checked because a registry entry can exist for a key that was only
                // read and never stored.
                if (k.Key.Contains("_setPOS") && PlayerPrefs.HasKey(k.Key))
                {
                    PlayerPrefs.DeleteKey(k.Key);
                }
            }
        }
    }

    /// <summary>
    /// Loads the saved values and applies them. The mobile branch sets frame rate and resolution,
    /// and the desktop branch sets antialiasing, resolution and window mode. Both branches end with
    /// RaceEnvironment.Reset.
    /// </summary>
    internal static void LoadSettings()
    {
        MusicVolume = MyPlayerPrefs.GetFloat("MusicVolume", 1.0f);
        SoundVolume = MyPlayerPrefs.GetFloat("SoundVolume", 1.0f);
        GyroSens = MyPlayerPrefs.GetFloat("GyroSens", 1f);
        WheelSens = MyPlayerPrefs.GetFloat("WheelSens", 1f);
        ParticleSettings = MyPlayerPrefs.GetFloat("ParticleSetting", 1f);
        // DefaultFPS is 0 and DefaultQuality is 1. On a fresh install FPSHi is therefore false,
        // giving 30 fps on mobile, and QualityHi is true.
        FPSHi = MyPlayerPrefs.GetInt("FPSHi", DefaultFPS()) == 1;
        QualityHi = MyPlayerPrefs.GetInt("QualityHi", DefaultQuality()) == 1;

        if (Application.isMobilePlatform)
        {
            Application.targetFrameRate = FPSHi ? 60 : 30;
            if (!QualityHi)
            {
                // Low quality halves both dimensions at fullscreen, for example 1920x1080 becomes
                // 960x540.
                Screen.SetResolution(StartRes.width / 2, StartRes.height / 2, true);
            }
        }
        else
        {
            var check = false;
            // A value of -1 leaves the frame rate to the platform default.
            Application.targetFrameRate = -1;
            SetPCSetting((PCQSettings)MyPlayerPrefs.GetInt("PCSettings"));
            var res = MyPlayerPrefs.GetString("PCResolution", string.Empty);
            if (res == string.Empty)
            {
                // With no saved resolution this takes the last entry of Screen.resolutions and
                // sets check so that it is applied below.
                PC_Resolution = Screen.resolutions[Screen.resolutions.Length - 1];
                check = true;
            }
            else
            {
                // The saved format is "WIDTHxHEIGHT", so "1280x720" gives 1280 and 720.
                // Int32.Parse throws on a malformed part.
                var s = res.Split('x');
                PC_Resolution = default(Resolution);
                PC_Resolution.width = Int32.Parse(s[0]);
                PC_Resolution.height = Int32.Parse(s[1]);
            }
            // A stored 1 means windowed. Without a saved value the default follows the current
            // fullscreen state.
            WinMode = MyPlayerPrefs.GetInt("PCWinMode", Screen.fullScreen ? 0 : 1) == 1;
            // Applied when check is set, or when the width, the height or the window mode differs
            // (WinMode equal to Screen.fullScreen means the mode differs).
            if (PC_Resolution.width != Screen.width || PC_Resolution.height != Screen.height || WinMode == Screen.fullScreen || check)
            {
                // The third argument is fullscreen, hence !WinMode.
                Screen.SetResolution(PC_Resolution.width, PC_Resolution.height, !WinMode);
            }
        }

        RaceEnvironment.Reset();
    }

    /// <summary>
    /// Maps each tier to antialiasing and particle level: Hi gives 4x and 0.75, Medium 2x and 0.5,
    /// and Low 0 and 0.25. Any other value gives 8x and 1.0.
    /// </summary>
    internal static void SetPCSetting(PCQSettings pcSet)
    {
        PC_Setting = pcSet;
        switch (PC_Setting)
        {
            case PCQSettings.Hi:
                QualitySettings.antiAliasing = 4;
                ParticleSettings = 0.75f;
                break;

            case PCQSettings.Medium:
                QualitySettings.antiAliasing = 2;
                ParticleSettings = 0.5f;
                break;

            case PCQSettings.Low:
                QualitySettings.antiAliasing = 0;
                ParticleSettings = 0.25f;
                break;

            default:
                QualitySettings.antiAliasing = 8;
                ParticleSettings = 1f;
                break;
        }
    }

    private static int DefaultQuality()
    {
        return 1;
    }

    private static int DefaultFPS()
    {
        return 0;
    }

    internal static string SecondToTimeStr(int timeSeconds)
    {
        // Splits the seconds into minutes and seconds and appends a fixed ":00". For example 125
        // gives "02:05:00". Minutes above 99 print more digits: 6000 gives "100:00:00".
        var min = timeSeconds / 60;
        var sec = timeSeconds - (min * 60);
        return string.Format("{0}:{1}:00", min.ToString("00"), sec.ToString("00"));
    }

    public static RaceSetup GetRaceByIdx(int idx)
    {
        // Reloads the RaceList prefab on each call and returns the first race whose Challenge_ID
        // matches, or null. It then drops the list and asks Unity to unload unused assets without
        // waiting for that to finish.
        Race = Resources.Load<GameObject>("RaceList").GetComponent<RaceList>().Race;
        RaceSetup Out = null;
        foreach (var r in Race)
        {
            if (r.Challenge_ID == idx)
            {
                Out = r;
                break;
            }
        }
        Race = null;
        Resources.UnloadUnusedAssets();
        return Out;
    }

    internal static CarManager GetCarByIdx(int idx)
    {
        // An idx of 7 gives "DL_Cars/CAR_ID_7". The returned CarManager is on the prefab asset,
        // not on a spawned instance.
        var pref = "DL_Cars/CAR_ID_" + idx.ToString();
        var prefab = Resources.Load<GameObject>(pref);
        return prefab.GetComponent<CarManager>();
    }

    /// <summary>
    /// Громкость музыки
    /// </summary>
    public static void SetMusicVolume(float Volume)
    {
        // Only updates the field and notifies the listener. SaveVolume must be called to persist
        // it.
        MusicVolume = Volume;
        if(OnSetMusic != null)
        {
            OnSetMusic(MusicVolume);
        }
    }

    /// <summary>
    /// Запись громкости звука
    /// </summary>
    public static void SaveVolume()
    {
        MyPlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        MyPlayerPrefs.SetFloat("SoundVolume", SoundVolume);
        // The listener gets half the sound volume, so 0.8 becomes 0.4. GamePause.ButtonResume
        // applies the same halving.
        AudioListener.volume = SoundVolume / 2.0f;

    }

    public static string LocalText(string Key)
    {
        // Falls back to the key itself when the text is missing or empty, so untranslated keys
        // still show something.
        var s = SmartLocalization.LanguageManager.Instance.GetTextValue(Key);
        if (string.IsNullOrEmpty(s))
        {
            return Key;
        }
        return s;
    }

    public static string SysLanguage()
    {
        // All three Chinese variants map to "zh-chs". Any language not listed falls back to "en".
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                return "ru";

            case SystemLanguage.Spanish:
                return "es";

            case SystemLanguage.French:
                return "fr";

            case SystemLanguage.German:
                return "de";

            case SystemLanguage.Japanese:
                return "ja";

            case SystemLanguage.Korean:
                return "ko";

            case SystemLanguage.Chinese:
                return "zh-chs";
            case SystemLanguage.ChineseSimplified:
                return "zh-chs";
            case SystemLanguage.ChineseTraditional:
                return "zh-chs";

            case SystemLanguage.Thai:
                return "th";

            default:
                return "en";
        }
    }

    /// <summary>
    /// Загрузка сцены с экраном загрузки
    /// </summary>
    /// <param name="SceneName">Имя сцены</param>
    /// <param name="AddScene">Сцена для подгрузки</param>
    /// <param name="Prefab">Префаб объекта загрузки</param>
    public static void LoadLevel(string SceneName, string AddScene, GameObject Prefab)
    {
        // The names are stored in RaceEnvironment before loading begins. The coroutine runs on
        // GameManager.Instance because a static class cannot host one, and that object survives
        // scene loads.
        RaceEnvironment.SceneName = SceneName;
        RaceEnvironment.AddSceneName = AddScene;

        GameManager.Instance.StartCoroutine(LoadLevelScreen(SceneName, AddScene, Prefab));
    }

    private static IEnumerator LoadLevelScreen(string SceneName, string AddScene, GameObject Prefab)
    {
        if(MouseCursor.Instance)
        {
            MouseCursor.Instance.isOn = false;
        }
        // Read before any scene loads, so the 2-second wait below uses the value current when
        // LoadLevel was called.
        var OpenOnline = RaceEnvironment.OpenOnline;
        RaceEnvironment.isLoaded = false;
        RaceEnvironment.isLoading = true;
        GameObject obj = null;
        if (Prefab != null)
        {
            obj = GameObject.Instantiate(Prefab);
            // The loading screen persists through the scene swaps below. The prefab's root must
            // carry a RectTransform, which is centered here.
            GameObject.DontDestroyOnLoad(obj);
            obj.transform.localScale = Vector3.one;
            obj.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        float Timer = 0.0f;
        // Waits one second of unscaled time, so it still finishes when Time.timeScale is 0, for
        // example after leaving a paused game.
        while (Timer < 1.0f)
        {
            Timer += Time.unscaledDeltaTime;
            yield return null;
        }

        // Loading "Empty" in single mode first unloads the previous scene before SceneName starts
        // loading.
        yield return SceneManager.LoadSceneAsync("Empty");

        // GameManager's AudioListener stays enabled only when the target scene is "main_menu".
        GameManager.Instance.AL.enabled = SceneName == "main_menu";

        // Загрузка основной сцены
        yield return SceneManager.LoadSceneAsync(SceneName);
        // Загрузка доп сцены если указано имя
        if (AddScene != string.Empty)
        {
            // The extra scene is loaded additively, so it sits alongside SceneName instead of
            // replacing it.
            yield return SceneManager.LoadSceneAsync(AddScene, LoadSceneMode.Additive);
        }

        // The flags flip once every load is done. The two yields then skip two frames before the
        // loading screen starts hiding.
        RaceEnvironment.isLoaded = true;
        RaceEnvironment.isLoading = false;
        yield return null;
        yield return null;

        if (OpenOnline)
        {
            // Online sessions keep the loading screen up for 2 more seconds of real time.
            yield return new WaitForSecondsRealtime(2.0f);
        }

        if (obj != null)
        {
            var anim = obj.GetComponent<Animator>();
            if (anim != null)
            {
                // Setting "show" to false lets the animator play its hide state. The object is
                // destroyed one second later.
                anim.SetBool("show", false);
            }
            GameObject.Destroy(obj, 1f);
        }
    }

    public static bool InternetConnect()
    {
        // Connected is true when a host resolved. Dns.GetHostEntry blocks the calling thread until
        // it answers or fails.
        bool Connected = false;
        // With no reachability at all, the DNS lookups are skipped entirely.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Connected = false;
        }
        else
        {
            try
            {
                Dns.GetHostEntry("www.google.com");
                Connected = true;
            }
            catch
            {
                // The second host is tried only when the first lookup throws.
                try
                {
                    Dns.GetHostEntry("www.yandex.ru");
                    Connected = true;
                }
                catch
                {
                    Connected = false;
                }
            }
        }

        // Each call also shows or hides the top panel's no-internet objects to match the result.
        if (UI_Pnl_Top.Instance)
        {
            foreach (var obj in UI_Pnl_Top.Instance.NoInternetObj)
            {
                obj.SetActive(!Connected);
            }
        }
        return Connected;
    }

    internal static int GetPlatform()
    {
        // Returns the numeric value of the RuntimePlatform enum member.
        return (int)Application.platform;
    }
}

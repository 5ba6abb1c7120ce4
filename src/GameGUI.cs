using UnityEngine;

/// <summary>
/// The race HUD. Spawns the player's car, starts the race once the level is in, counts the race
/// time and ends a timed race. Holds the pause, restart and main menu buttons.
/// </summary>
public class GameGUI : MonoBehaviour
{
    public static GameGUI Instance;
    public static bool Pause;

    public GameObject Top;
    public GameObject ShootCamBtn;
    public GameObject PausePref;
    public GameObject LoadingPref;

    public float ElapsetTime;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
        // The recorder goes with the race scene: a replay UI reads it until the unload.
        RaceRecorder.Destroy();
    }

    void Start()
    {
        // A restart from the pause menu leaves Pause set.
        Pause = false;
        // The recorder sets Side when it is made: the lane beside a loaded ghost.
        int side = RaceRecorder.Instance ? RaceRecorder.Side : 0;
        GameManager.Instance.Active_Car_Spawn(new Vector3(side * 2f, 0, 0));
        SetQuality();
    }

    void Update()
    {
        // Waits for the spawned car's Start, so the recording has a car.
        if (RaceEnvironment.isLoaded && !RaceEnvironment.isStart && CarManager.Instance)
        {
            RaceEnvironment.isStart = true;
            if (RaceRecorder.Instance.HasRec)
            {
                RaceRecorder.Instance.GetReady();
                RaceRecorder.Instance.PlayRec();
            }
            RaceRecorder.Instance.StartRec();
        }
        if (RaceEnvironment.isStart && !RaceEnvironment.isFinish && !Pause)
        {
            ElapsetTime += Time.deltaTime;
            if (RaceEnvironment.isRace && RaceEnvironment.TimeSeconds > 0 && ElapsetTime >= RaceEnvironment.TimeSeconds)
            {
                RaceRecorder.Instance.StopRec();
                RaceEnvironment.isFinish = true;
                RaceEnvironment.isWin = RaceEnvironment.RaceScore >= RaceEnvironment.Score;
                Instantiate(RaceEnvironment.Setup.Race.FinishUI);
            }
        }
    }

    public void ButtonPause()
    {
        // The reverse of GamePause.ButtonResume.
        Pause = true;
        RCC.Instance.CarControlUI.SetActive(false);
        Time.timeScale = 0f;
        AudioListener.volume = 0f;
        Top.SetActive(false);
        ShootCamBtn.SetActive(false);
        Instantiate(PausePref);
    }

    public void ButtonRestart()
    {
        // Clears this run only; the challenge (Setup may be gone with the menu scene) stays.
        RaceEnvironment.RaceScore = 0;
        RaceEnvironment.RaceCredits = 0;
        RaceEnvironment.isStart = false;
        RaceEnvironment.isFinish = false;
        RaceEnvironment.isWin = false;
        GameEnvironment.LoadLevel(RaceEnvironment.SceneName, RaceEnvironment.AddSceneName, LoadingPref);
    }

    public void ButtonToMainMenu()
    {
        RaceEnvironment.Reset();
        GameEnvironment.LoadLevel("main_menu", string.Empty, LoadingPref);
    }

    public void SetQuality()
    {
        QualitySettings.SetQualityLevel(GameEnvironment.QualityHi ? 1 : 0);
        foreach (ParticleSystem ps in FindObjectsOfType<ParticleSystem>())
        {
            var em = ps.emission;
            em.rateOverTimeMultiplier = GameEnvironment.ParticleSettings;
        }
    }
}

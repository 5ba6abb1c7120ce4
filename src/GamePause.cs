/*
 * The pause menu panel, which edits GameEnvironment settings and persists them when it is
 * disabled. OnEnable shows the cursor, remembers QualityHi for later comparison, syncs the
 * toggles, and registers itself as Instance on top of its siblings. Start applies the saved
 * control type and wires the sliders. One sensitivity slider is shared by accelerometer and wheel
 * modes and is rebound on each switch. Resume, main menu and restart all end in Close, which
 * restores timeScale and destroys the panel. OnDisable then runs SaveSettings, which writes prefs
 * and reapplies frame rate, resolution and volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePause : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy only while it still points to this panel.
    /// </summary>
    public static GamePause Instance;

    public GameObject PausePanel;
    public GameObject PosSettingPref;
    public Slider SettingSlider;
    public Slider ParticleSlider;
    public Toggle FPS;
    public Toggle Quality;
    public Toggle FPSHi;
    public Toggle QualityHi;

    public GameObject RestartButton;
    private bool StartQuality;

    /// <summary>
    /// Ranges that the shared SettingSlider takes in accelerometer and wheel modes.
    /// </summary>
    public float MinGiroSens = 0.5f, MaxGiroSens = 1.5f;
    public float MinWheelSens = 0.5f, MaxWheelSens = 1.5f;

    public void OnDestroy()
    {
        if (MouseCursor.Instance)
        {
            MouseCursor.Instance.isOn = false;
        }

        if (Instance == this) { Instance = null; }
    }

    public void OnEnable()
    {
        if (MouseCursor.Instance)
        {
            MouseCursor.Instance.isOn = true;
        }
        //Use for Load
        StartQuality = GameEnvironment.QualityHi;
        // Toggles are only moved to the low side here. When saved values are high, the toggles
        // keep their inspector state.
        if (FPS && FPSHi && (!GameEnvironment.FPSHi))
        {
            FPS.isOn = true;
            FPSHi.isOn = false;
        }

        if (!GameEnvironment.QualityHi)
        {
            Quality.isOn = true;
            QualityHi.isOn = false;
        }

        Instance = this;
        transform.SetAsLastSibling();
    }

    public void Start()
    {
        // Recentres the panel within its parent.
        transform.localPosition = Vector3.zero;

        // Values other than 1 to 3 run no mode setup and leave the slider as it was.
        switch (MyPlayerPrefs.GetInt("Control_Type", 1))
        {
            case 1:
                SetTypeUI();
                break;

            case 2:
                SetTypeAccel();
                break;

            case 3:
                SetTypeWheel();
                break;
        }

        if (ParticleSlider)
        {
            ParticleSlider.value = GameEnvironment.ParticleSettings;
            ParticleSlider.onValueChanged.AddListener(ParticleSensSlider);
        }

        // The restart button is hidden during online races.
        if (RaceEnvironment.isRace && RaceEnvironment.Setup.Race.OnLine)
        {
            RestartButton.SetActive(false);
        }
    }

    public void SetTypeAccel()
    {
        GameManager.Instance.Controls_Accelerometer();
        // Removing listeners first makes the slider drive only gyro sensitivity. Range is set
        // before value so the value is not clamped to the wheel range, and value before
        // AddListener so the assignment does not fire the callback.
        SettingSlider.onValueChanged.RemoveAllListeners();
        SettingSlider.gameObject.SetActive(true);

        SettingSlider.minValue = MinGiroSens;
        SettingSlider.maxValue = MaxGiroSens;
        SettingSlider.value = GameEnvironment.GyroSens;
        SettingSlider.onValueChanged.AddListener(GyroSensSlider);
        // Every mode switch ends by refreshing UI position settings.
        UIPositionSetting.SettingPos();
    }

    public void SetTypeUI()
    {
        GameManager.Instance.Controls_UI();
        // Only this mode checks the slider for null before hiding it and dropping its listeners.
        if (SettingSlider)
        {
            SettingSlider.gameObject.SetActive(false);
            SettingSlider.onValueChanged.RemoveAllListeners();
        }
        UIPositionSetting.SettingPos();
    }

    public void SetTypeWheel()
    {
        GameManager.Instance.Controls_Wheel();
        SettingSlider.onValueChanged.RemoveAllListeners();
        SettingSlider.gameObject.SetActive(true);

        SettingSlider.minValue = MinWheelSens;
        SettingSlider.maxValue = MaxWheelSens;
        SettingSlider.value = GameEnvironment.WheelSens;
        SettingSlider.onValueChanged.AddListener(WheelSensSlider);
        UIPositionSetting.SettingPos();
    }

    private void WheelSensSlider(float val)
    {
        // Slider callbacks only change the static fields; SaveSettings persists them when the
        // panel is disabled.
        GameEnvironment.WheelSens = val;
    }

    private void GyroSensSlider(float val)
    {
        GameEnvironment.GyroSens = val;
    }

    private void ParticleSensSlider(float val)
    {
        GameEnvironment.ParticleSettings = val;
    }

    public void ButtonResume()
    {
        // Undoes the pause: controls and top UI return, time runs at normal speed, and the
        // listener volume goes back to half of SoundVolume.
        GameGUI.Pause = false;
        RCC.Instance.CarControlUI.SetActive(true);
        Time.timeScale = 1f;
        AudioListener.volume = GameEnvironment.SoundVolume / 2.0f;

        GameGUI.Instance.Top.SetActive(true);
        GameGUI.Instance.ShootCamBtn.SetActive(true);

        Close();
    }

    public void ButtonToMainMenu()
    {
        GameGUI.Instance.ButtonToMainMenu();
        Close();
    }

    public void ButtonRestart()
    {
        GameGUI.Instance.ButtonRestart();
        Close();
    }

    public void ButtonPositionSetting()
    {
        // Opens the position editor and hides the pause panel, while this object stays alive.
        Instantiate(PosSettingPref);
        PausePanel.SetActive(false);
    }

    public void QualityChange(bool check)
    {
        Debug.LogFormat("Quality {0}", check);
        // The toggles only change the flags. Frame rate and resolution are applied in
        // SaveSettings.
        GameEnvironment.QualityHi = check;
    }

    public void FPSChange(bool check)
    {
        Debug.LogFormat("FPS {0}", check);
        GameEnvironment.FPSHi = check;
    }

    private void Close()
    {
        Time.timeScale = 1.0f;
        // Destroying the panel triggers OnDisable and then OnDestroy, so settings are saved on
        // every close path.
        Destroy(gameObject);
    }

    void OnDisable()
    {
        SaveSettings();
    }

    /// <summary>
    /// Сохранение настроек
    /// </summary>
    private void SaveSettings()
    {
        // Both sensitivities and the particle level are written even when they were not changed.
        MyPlayerPrefs.SetFloat("GyroSens", GameEnvironment.GyroSens);
        MyPlayerPrefs.SetFloat("WheelSens", GameEnvironment.WheelSens);

        MyPlayerPrefs.SetFloat("ParticleSetting", GameEnvironment.ParticleSettings);

        MyPlayerPrefs.SetInt("FPSHi", GameEnvironment.FPSHi ? 1 : 0);
        if (Application.isMobilePlatform)
        {
            // Mobile gets 60 or 30 fps from FPSHi; other platforms use -1, the platform default.
            Application.targetFrameRate = GameEnvironment.FPSHi ? 60 : 30;
        }
        else
        {
            Application.targetFrameRate = -1;
        }

        MyPlayerPrefs.SetInt("QualityHi", GameEnvironment.QualityHi ? 1 : 0);
        //Quality   
        if (GameEnvironment.QualityHi != StartQuality)
        {
            // Resolution changes only when QualityHi differs from its value when the panel opened.
            // It switches between the full StartRes and half of it, for example 1920x1080 and
            // 960x540.
            if (GameEnvironment.QualityHi)
            {
                Screen.SetResolution(GameEnvironment.StartRes.width, GameEnvironment.StartRes.height, true);
            }
            else
            {
                Screen.SetResolution(GameEnvironment.StartRes.width / 2, GameEnvironment.StartRes.height / 2, true);
            }

        }

        // Also persists both volumes and resets the listener volume.
        GameEnvironment.SaveVolume();

        // Only gyro sensitivity is pushed to RCC_Settings here.
        RCC_Settings.Instance.gyroSensitivity = GameEnvironment.GyroSens;

        if (GameGUI.Instance)
        {
            // Lets the in-game GUI apply the quality change when it exists.
            GameGUI.Instance.SetQuality();
        }
    }
}

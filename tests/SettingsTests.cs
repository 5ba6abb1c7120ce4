/*
 * Covers settings screens, both during a race and on their own. These include the pause menu's
 * control-type and slider choices, the layout editor for on-screen controls, and tuning panels
 * that edit car and drone-camera values. They also include the vignette and motion-blur toggles,
 * music and effect volumes, and the offline indicator. Several tests show that changes reach live
 * values at once but reach PlayerPrefs only when the pause menu is resumed or a panel closes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Object = UnityEngine.Object;

public class SettingsTests : World
{
    [Fact]
    public void PauseMenuSavesAndAppliesSettings()
    {
        Menu();
        Race(1);
        var g = GameGUI.Instance;
        // Pausing stops time and hides the top bar. The sensitivity slider stays hidden until a
        // control type that uses it is picked.
        g.ButtonPause();
        Host.Frame();
        var p = GamePause.Instance;
        Assert.Equal(0, Time.timeScale);
        Assert.False(g.Top.activeSelf);
        Assert.False(p.SettingSlider.gameObject.activeSelf);
        // Accelerometer steering is stored as Control_Type 2, and its slider spans 0.5 to 1.5
        // starting at 1.
        p.SetTypeAccel();
        var rs = RCC_Settings.Instance;
        Assert.True(rs.useAccelerometerForSteering && !rs.useSteeringWheelForSteering);
        Assert.Equal(2, PlayerPrefs.GetInt("Control_Type"));
        Assert.Equal((0.5f, 1.5f, 1f), (p.SettingSlider.minValue, p.SettingSlider.maxValue, p.SettingSlider.value));
        p.SettingSlider.value = 1.3f;
        // Switching to the wheel (type 3) resets the slider to 1. The earlier 1.3 is kept as the
        // gyro sensitivity, so each control type has its own value.
        p.SetTypeWheel();
        Assert.True(rs.useSteeringWheelForSteering && !rs.useAccelerometerForSteering);
        Assert.Equal(3, PlayerPrefs.GetInt("Control_Type"));
        Assert.Equal(1f, p.SettingSlider.value);
        p.SettingSlider.value = 0.7f;
        p.ParticleSlider.value = 0.4f;
        p.QualityChange(false);
        p.FPSChange(true);
        Assert.Equal((1.3f, 0.7f, 0.4f), (GameEnvironment.GyroSens, GameEnvironment.WheelSens, GameEnvironment.ParticleSettings));
        // While the game is paused, the new values live only in GameEnvironment and have not been
        // saved yet.
        Assert.False(PlayerPrefs.HasKey("GyroSens"));
        p.ButtonResume();
        Host.Frame();
        Assert.False(GamePause.Instance);
        Assert.Equal((1f, 0.5f), (Time.timeScale, AudioListener.volume));
        // Resuming restores time scale 1 and volume 0.5 and brings back the HUD parts hidden by
        // the pause.
        Assert.True(g.Top.activeSelf && g.ShootCamBtn.activeSelf && RCC.Instance.CarControlUI.activeSelf && !GameGUI.Pause);
        Assert.Equal((1.3f, 0.7f, 0.4f), (PlayerPrefs.GetFloat("GyroSens"), PlayerPrefs.GetFloat("WheelSens"), PlayerPrefs.GetFloat("ParticleSetting")));
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("FPSHi"), PlayerPrefs.GetInt("QualityHi")));
        Assert.Equal(1.3f, rs.gyroSensitivity);
        Assert.Equal(60, Application.targetFrameRate);
        // Turning high quality off halves the width of the starting resolution and selects quality
        // level 0.
        Assert.Equal(GameEnvironment.StartRes.width / 2, Screen.width);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ControlLayoutEditorMovesSavesAndRestores()
    {
        Menu();
        Race(1);
        var r = RCC.Instance;
        // The first three children of the control canvas are taken as gas, brake and left, in that
        // order.
        Transform gas = r.CarControlUI.transform.GetChild(0), brake = r.CarControlUI.transform.GetChild(1), left = r.CarControlUI.transform.GetChild(2);
        // A default position is stored as x;y;z text.
        Assert.Equal("100;50;0", PlayerPrefs.GetString("Gas_defPOS"));
        left.gameObject.SetActive(false);
        GameGUI.Instance.ButtonPause();
        Host.Frame();
        var p = GamePause.Instance;
        p.ButtonPositionSetting();
        Host.Frame();
        Assert.False(p.PausePanel.activeSelf);
        var hs = Object.FindObjectsOfType<UIPosControl>();
        // Only two handles appear because the left control was hidden before the editor opened.
        Assert.Equal(2, hs.Length);
        hs.First(h => h.UI.name == "Gas").OnDrag(new PointerEventData { delta = new Vector2(10, 20) });
        // A drag moves the control by exactly its delta: (100,50) + (10,20) = (110,70).
        Assert.Equal(new Vector3(110, 70, 0), gas.position);
        r.UICanvas.scaleFactor = 2;
        Object.FindObjectOfType<UIPositionSetting>().Close();
        Host.Frame();
        Assert.Null(Object.FindObjectOfType<UIPositionSetting>());
        Assert.True(p.PausePanel.activeSelf);
        // On close, the position is saved divided by the canvas scale factor of 2 (110/2 = 55 and
        // 70/2 = 35), under a key with the Control 1- prefix.
        Assert.Equal("55;35;0", PlayerPrefs.GetString("Control 1-Gas_setPOS"));
        gas.position = Vector3.zero;
        UIPositionSetting.SettingPos();
        // SettingPos multiplies the saved 55;35 by the scale factor, which is still 2, and
        // restores (110,70).
        Assert.Equal(new Vector3(110, 70, 0), gas.position);
        left.gameObject.SetActive(true);
        p.SetTypeAccel();
        // After the switch to the accelerometer, gas has no saved layout, so it is placed at its
        // default (100,50) times scale 2, which is (200,100).
        Assert.Equal(new Vector3(200, 100, 0), gas.position);
        p.ButtonPositionSetting();
        Host.Frame();
        Object.FindObjectsOfType<UIPosControl>().First(h => h.UI.name == "Brake").OnDrag(new PointerEventData { delta = new Vector2(5, 5) });
        Assert.Equal((new Vector3(205, 105, 0), new Vector3(200, 100, 0)), (left.position, brake.position));
        r.UICanvas.scaleFactor = 1;
        Object.FindObjectOfType<UIPositionSetting>().DefaultPos();
        // DefaultPos at scale 1 returns the controls to their stored default of (100,50).
        Assert.Equal((new Vector3(100, 50, 0), new Vector3(100, 50, 0)), (left.position, gas.position));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TuningPanelsPauseLoadAndWriteBack()
    {
        // Gives every public field of a panel a new object carrying an InputField, or a Toggle for
        // any other field type, so that the panel has real widgets to fill and read.
        static void Fields(MonoBehaviour m)
        {
            foreach (var f in m.GetType().GetFields())
                f.SetValue(m, f.FieldType == typeof(InputField) ? UI(f.Name).AddComponent<InputField>() : UI(f.Name).AddComponent<Toggle>());
        }
        Menu();
        Race(1);
        var c = CarManager.Instance.GetComponent<RCC_CarControllerV3>();
        var t = Add<Tech>("Tech", Fields);
        Assert.True(GameGUI.Pause && !RCC.Instance.CarControlUI.activeSelf);
        Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
        // Opening Tech pauses and mutes the game and fills its inputs from the car: steer angle
        // 40, high-speed angle 15 at speed 100, and all three assists on.
        Assert.Equal(("40", "15", "100"), (t.MaxSteerAngle.text, t.MaxSteerAngleXSpeed.text, t.XSpeed.text));
        Assert.True(t.ABS.isOn && t.TCS.isOn && t.ESP.isOn);
        (t.MaxSteerAngle.text, t.MaxSteerAngleXSpeed.text, t.XSpeed.text) = ("31", "16", "101");
        t.ABS.isOn = t.TCS.isOn = t.ESP.isOn = false;
        // Each handler copies one widget value back to the car controller.
        t.MaxSteer(); t.MaxSteerX(); t.Spd(); t.OnABS(); t.OnTCS(); t.OnESP();
        Assert.Equal((31f, 16f, 101f), (c.steerAngle, c.highspeedsteerAngle, c.highspeedsteerAngleAtspeed));
        Assert.False(c.ABS || c.TCS || c.ESP);
        t.gameObject.SetActive(false);
        Assert.True(!GameGUI.Pause && RCC.Instance.CarControlUI.activeSelf);
        // Disabling the panel undoes the pause, restoring time scale 1 and volume 0.5.
        Assert.Equal((1f, 0.5f), (Time.timeScale, AudioListener.volume));

        Object.Instantiate(Resources.Load<GameObject>("DroneCamera"));
        // Tech1 is opened at time scale 0.5, so closing it must restore 0.5 rather than 1.
        Time.timeScale = 0.5f;
        var t1 = Add<Tech1>("Tech1", Fields);
        Assert.True(GameGUI.Pause);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(("3", "40", "2"), (t1.MoveAngleSmoosh.text, t1.maxSpeed.text, t1.RollSmoosh.text));
        var fs = typeof(Tech1).GetFields();
        for (int i = 0; i < fs.Length; i++) ((InputField)fs[i].GetValue(t1)).text = (i + 50).ToString();
        // Every method whose name starts with Change is invoked through reflection, so each field
        // is written back to the drone camera.
        foreach (var m in typeof(Tech1).GetMethods().Where(m => m.Name.StartsWith("Change"))) m.Invoke(t1, null);
        Assert.Equal(52f, DroneCamera.Instance.maxSpeed);
        t1.gameObject.SetActive(false);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(!GameGUI.Pause && RCC.Instance.CarControlUI.activeSelf);
        t1.gameObject.SetActive(true);
        // Re-enabling the panel shows the values that were written back, not the earlier defaults.
        for (int i = 0; i < fs.Length; i++) Assert.Equal((i + 50).ToString(), ((InputField)fs[i].GetValue(t1)).text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void VisualsAppliesAndTogglesEffects()
    {
        var cam = Add<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
        var va = cam.gameObject.AddComponent<VignetteAndChromaticAberration>();
        var am = cam.gameObject.AddComponent<AmplifyMotionEffect>();
        MyPlayerPrefs.SetInt("Viginette_Effect", 1);
        var v = Add<Visuals>("Visuals");
        Host.Frame();
        // The saved vignette flag of 1 switches vignette on at start, while motion blur stays off.
        Assert.True(va.enabled && !am.enabled);
        v.Change_Visuals_Viginette();
        v.Change_Visuals_MotionBlur();
        Assert.True(!va.enabled && am.enabled);
        // Each Change call flips its effect and saves the new state as 0 or 1.
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("Viginette_Effect"), PlayerPrefs.GetInt("MotionBlur_Effect")));
        Application.isMobilePlatform = false;
        v = Add<Visuals>("Visuals");
        Host.Frame();
        // Off mobile, the Visuals object removes itself after one frame.
        Assert.False(v);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlaySoundFollowsVolumeSettings()
    {
        Add<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
        AudioClip a = new AudioClip(), b = new AudioClip();
        var m = Add<PlaySound>("Music", p => { p.Sound = new[] { a, b }; p.Volume = 0.5f; });
        var s = Add<PlaySound>("Sfx", p => { p.Sound = new[] { a }; p.SFX = true; });
        var o = Add<PlaySound>("Once", p => { p.Sound = new[] { new AudioClip { length = 1 } }; p.PlayOneTime = true; });
        Host.Frame();
        // A PlayOneTime component removes itself after a frame, but its AudioSource keeps playing
        // the clip.
        Assert.False(o);
        Assert.True(o.pAS && o.pAS.isPlaying);
        GameEnvironment.SetMusicVolume(0.4f);
        // Music volume scales each component's own Volume: 0.4 × 0.5 = 0.2. The effects source
        // ignores it and stays at 1.
        Assert.Equal((0.2f, 1f), (m.pAS.volume, s.pAS.volume));
        GameEnvironment.OnSetSFX(0.5f);
        s.Play();
        // A new effects volume applies to the source on the next Play.
        Assert.Equal(0.5f, s.pAS.volume);
        m.PlayClip(9, 1);
        // Index 9 is beyond the two clips, yet clip b is selected.
        Assert.Same(b, m.pAS.clip);
        GameEnvironment.SoundVolume = 0.6f;
        GameEnvironment.SaveVolume();
        Assert.Equal(0.3f, AudioListener.volume);
        // SaveVolume writes both volume settings to PlayerPrefs.
        Assert.Equal((0.4f, 0.6f), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SoundVolume")));
        Object.Destroy(m);
        Host.Frame();
        // Destroying the music component unsubscribes it, which leaves the OnSetMusic event null.
        Assert.Null(GameEnvironment.OnSetMusic);
        Host.Run(1, 0.1f);
        // After the one-second clip ends, the leftover source is removed too.
        Assert.False(o.pAS);
        var e = Add<PlaySound>("Empty", p => p.Sound = new AudioClip[0]);
        Host.Frame();
        // A component with an empty clip list removes itself after a frame.
        Assert.False(e);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OfflineShowsNoInternet()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Menu();
        var n = UI_Pnl_Top.Instance.NoInternetObj[0];
        n.SetActive(false);
        Assert.False(GameEnvironment.InternetConnect());
        // With no network, InternetConnect returns false and turns the menu's no-internet
        // indicator back on.
        Assert.True(n.activeSelf);
        var need = UI("Need");
        Add<UI_Pnl_CheckInternet>("Check", c => c.NeedInternet = new[] { need });
        // UI_Pnl_CheckInternet hides each object in NeedInternet as soon as it is added while
        // offline.
        Assert.False(need.activeSelf);
    }
}

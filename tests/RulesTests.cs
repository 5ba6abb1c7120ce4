/*
 * Checks rules in the prefs wrapper and the environment helpers. It covers which keys the wrapper
 * registers and with what type, the version and time texts, and the mapping from system language
 * to code. It also covers how saved settings choose frame rate, resolution, antialiasing and
 * particle level on mobile and on PC, and what Init clears or resets.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RulesTests : World
{
    static string Keys() => string.Join(" ", MyPlayerPrefs.GetKeyList().Select(k => k.Key + ":" + k.Type));

    [Fact]
    public void KeyListRegistersEachKeyOnceAndPersists()
    {
        MyPlayerPrefs.DeleteAll();
        MyPlayerPrefs.SetInt("a", 1);
        MyPlayerPrefs.GetFloat("b");
        MyPlayerPrefs.GetString("c", "x");
        MyPlayerPrefs.SetString("a", "y");
        MyPlayerPrefs.HasKey("d");
        // A key is registered by its first typed access, whether a read or a write, and keeps that
        // type: the later SetString on a leaves it as I. HasKey registers nothing, so d is absent.
        Assert.Equal("a:I b:F c:S", Keys());
        // Clearing the private cache through reflection forces a reload, which shows that the key
        // list was persisted and not just held in memory.
        typeof(MyPlayerPrefs).GetField("keys", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal("a:I b:F c:S", Keys());
        MyPlayerPrefs.DeleteAll();
        Assert.Equal("", Keys());
        // DeleteAll empties the list and also removes the underlying PlayerPrefs keys.
        Assert.False(PlayerPrefs.HasKey("a"));
    }

    [Fact]
    public void TextRules()
    {
        Assert.Equal("$a1.23", GameEnvironment.ServerVersion());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Application.version = "1.2.3";
        // With the iPhone platform and version 1.2.3, the text is $i1.23: the dots after the first
        // one are dropped.
        Assert.Equal("$i1.23", GameEnvironment.ServerVersion());
        Application.platform = RuntimePlatform.WindowsPlayer;
        // The Windows platform keeps the i prefix.
        Assert.Equal("$i1.23", GameEnvironment.ServerVersion());
        // 125 seconds gives 02:05:00: minutes, then seconds, then a zero field.
        Assert.Equal("02:05:00", GameEnvironment.SecondToTimeStr(125));
        var langs = new[] { SystemLanguage.Russian, SystemLanguage.Spanish, SystemLanguage.French, SystemLanguage.German,
            SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Chinese, SystemLanguage.ChineseSimplified,
            SystemLanguage.ChineseTraditional, SystemLanguage.Thai, SystemLanguage.Italian, SystemLanguage.English };
        // All three Chinese variants map to zh-chs. Italian has no code of its own and falls back
        // to en, like English.
        Assert.Equal("ru es fr de ja ko zh-chs zh-chs zh-chs th en en", string.Join(" ", langs.Select(l =>
        {
            Application.systemLanguage = l;
            return GameEnvironment.SysLanguage();
        })));
        // An unknown key comes back unchanged as its own text.
        Assert.Equal("No_Such_Key", GameEnvironment.LocalText("No_Such_Key"));
    }

    [Fact]
    public void LoadSettingsOnMobileAndPC()
    {
        // Starting state: 30 fps, high quality and a 1920-pixel-wide screen.
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(GameEnvironment.QualityHi);
        Assert.Equal(1920, Screen.width);
        MyPlayerPrefs.SetInt("QualityHi", 0);
        MyPlayerPrefs.SetInt("FPSHi", 1);
        GameEnvironment.LoadSettings();
        // Low quality halves the resolution (1920 by 1080 becomes 960 by 540), and the FPSHi flag
        // raises the cap to 60.
        Assert.Equal((60, 960, 540), (Application.targetFrameRate, Screen.width, Screen.height));

        Application.isMobilePlatform = false;
        Screen.SetResolution(1920, 1080, true);
        Screen.resolutions = new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 } };
        GameEnvironment.LoadSettings();
        // On PC with no saved choices, the frame rate is uncapped (-1), antialiasing is 8x,
        // particles are full, and the largest listed resolution, 1024 by 768, is used in full
        // screen.
        Assert.Equal((-1, 8, 1f), (Application.targetFrameRate, QualitySettings.antiAliasing, GameEnvironment.ParticleSettings));
        Assert.Equal((1024, 768, true), (Screen.width, Screen.height, Screen.fullScreen));
        MyPlayerPrefs.SetInt("PCSettings", (int)PCQSettings.Medium);
        MyPlayerPrefs.SetString("PCResolution", "1280x720");
        MyPlayerPrefs.SetInt("PCWinMode", 1);
        GameEnvironment.LoadSettings();
        // Medium gives 2x antialiasing and half particles. The saved text 1280x720 is parsed into
        // width and height, and PCWinMode 1 selects windowed mode.
        Assert.Equal((PCQSettings.Medium, 2, 0.5f), (GameEnvironment.PC_Setting, QualitySettings.antiAliasing, GameEnvironment.ParticleSettings));
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        GameEnvironment.SetPCSetting(PCQSettings.Low);
        // Low gives no antialiasing and a particle level of 0.25.
        Assert.Equal((0, 0.25f), (QualitySettings.antiAliasing, GameEnvironment.ParticleSettings));
    }

    [Fact]
    public void InitRemovesSavedPositionsOnceAndResetsShowCount()
    {
        MyPlayerPrefs.SetString("Control 1-Gas_setPOS", "1;2;0");
        PlayerPrefs.SetString("Other_setPOS", "1;2;0");
        MyPlayerPrefs.SetString("Gas_defPOS", "1;2;0");
        PlayerPrefs.SetInt("ShowCount", 5);
        PlayerPrefs.DeleteKey("ResetBtn");
        GameEnvironment.Init();
        Assert.False(PlayerPrefs.HasKey("Control 1-Gas_setPOS"));
        // A _setPOS key written through the wrapper is removed, while one written straight to
        // PlayerPrefs survives, as does the _defPOS key.
        Assert.True(PlayerPrefs.HasKey("Other_setPOS") && PlayerPrefs.HasKey("Gas_defPOS"));
        Assert.Equal(5, PlayerPrefs.GetInt("ShowCount"));
        MyPlayerPrefs.SetString("Control 1-Gas_setPOS", "1;2;0");
        Application.version = "1.24";
        GameEnvironment.Init();
        Assert.True(PlayerPrefs.HasKey("Control 1-Gas_setPOS"));
        // On the second Init with version 1.24, the re-saved position is kept, ShowCount is reset
        // to 0, and the new version is stored under AppVer.
        Assert.Equal((0, "1.24"), (PlayerPrefs.GetInt("ShowCount"), PlayerPrefs.GetString("AppVer")));
        Assert.Empty(Host.Exceptions);
    }
}

using System.Globalization;
using UnityEngine;

/// <summary>
/// The race scene's control UI. Records each control's start position as "<name>_defPOS" once,
/// then puts the controls where the player set them.
/// </summary>
public class RCC : MonoBehaviour
{
    public static RCC Instance;

    public GameObject CarControlUI;
    public RCC_MobileButtons Buttons;
    public Canvas UICanvas;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        foreach (Transform t in CarControlUI.transform)
        {
            if (!MyPlayerPrefs.HasKey(t.name + "_defPOS"))
                MyPlayerPrefs.SetString(t.name + "_defPOS", VectorToStr(t.position / UICanvas.scaleFactor));
        }
        UIPositionSetting.SettingPos();
    }

    /// <summary>
    /// "x;y;z" in invariant culture, round-trip exact.
    /// </summary>
    public static string VectorToStr(Vector3 v)
    {
        CultureInfo c = CultureInfo.InvariantCulture;
        return v.x.ToString("R", c) + ";" + v.y.ToString("R", c) + ";" + v.z.ToString("R", c);
    }

    public static Vector3 StrToVector(string s)
    {
        if (string.IsNullOrEmpty(s)) return Vector3.zero;
        string[] p = s.Split(';');
        CultureInfo c = CultureInfo.InvariantCulture;
        return new Vector3(float.Parse(p[0], c), float.Parse(p[1], c), float.Parse(p[2], c));
    }
}

using UnityEngine;

/// <summary>
/// The special events menu; Instance while enabled, as leagueSetup keeps its own.
/// </summary>
public class SpecialEvents : MonoBehaviour
{
    public static SpecialEvents Instance;

    public GameObject Menu;
    public GameObject LoadingPref;

    void OnEnable()
    {
        Instance = this;
    }

    void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

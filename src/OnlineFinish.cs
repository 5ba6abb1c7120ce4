using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The online part of the finish screen; RaceFinish fills it.
/// </summary>
public class OnlineFinish : MonoBehaviour
{
    public static OnlineFinish Instance;

    public Text NewPosition;
    public GameObject PlayBtn;

    void Awake()
    {
        Instance = this;
        PlayBtn.SetActive(false);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

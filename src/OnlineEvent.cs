using UnityEngine;

/// <summary>
/// The weekly online event's entry: EventObj when logged in, else LoginObj.
/// </summary>
public class OnlineEvent : MonoBehaviour
{
    public static OnlineEvent Instance;

    public GameObject LoginObj;
    public GameObject EventObj;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Start()
    {
        bool on = !string.IsNullOrEmpty(UserService.Token);
        LoginObj.SetActive(!on);
        EventObj.SetActive(on);
    }
}

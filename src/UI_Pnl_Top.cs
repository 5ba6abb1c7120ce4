/*
 * A top bar that shows the stored pilot name and exposes a static Instance that the sign-in panel
 * uses. On start it loads the saved token into UserService. When a token exists and a connection
 * is available, SaveData sends the displayed name to the server. SaveData runs at start, on app
 * pause and after a registration. Login opens the sign-in panel prefab only when a connection is
 * available.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Pnl_Top : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before this Start runs.
    /// </summary>
    internal static UI_Pnl_Top Instance;

    public UI_Pnl_Register LoginPref;

    public Text PilotName;

    public GameObject LoginBtn;
    public GameObject[] NoInternetObj;

    private void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        Instance = this;
        UserService.Token = PlayerPrefs.GetString("Token", string.Empty);
        UpdatePilot();
        SaveData();
    }

    internal void UpdatePilot()
    {
        if (OnlineEvent.Instance)
            OnlineEvent.Instance.Start();

        // "Anonymous" is shown until a name has been saved under this key.
        PilotName.text = PlayerPrefs.GetString("CurentName", "Anonymous");

        GameEnvironment.InternetConnect();
    }

    internal void SaveData()
    {
        // Change is sent only when there is a non-empty token, a connection and a live
        // UserService.
        if (!string.IsNullOrEmpty(UserService.Token) && GameEnvironment.InternetConnect())
            if (UserService.Instance)
                UserService.Instance.Change(PilotName.text);
    }

    public void Login()
    {
        if (GameEnvironment.InternetConnect())
            Instantiate(LoginPref.gameObject);
    }

    internal void Hide()
    {
        gameObject.SetActive(false);
    }

    internal void Show()
    {
        gameObject.SetActive(true);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveData();
        }
    }
}

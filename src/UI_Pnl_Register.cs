/*
 * A sign-in panel with three tabs: register, log in and restore. Email and password are mirrored
 * across every tab's field through the Current* properties, and the tab buttons set currentTab.
 * The Btn* handlers check the input and send a request through UserService. The panel then waits
 * for that service's static events, stores the token, email and name in PlayerPrefs and destroys
 * itself. After a login it waits a second, fetches user data and re-runs the setup of the menu
 * objects before it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Pnl_Register : MonoBehaviour {

    /// <summary>
    /// BtnRegister accepts a pilot name of 1 to 16 characters; BtnRegister and BtnLogin accept a
    /// password of 1 to 30 characters.
    /// </summary>
    const int PilotNameLenght = 16;
    const int PasswordLenght = 30;

    public GameObject ObjLogin;
    public GameObject ObjRegister;
    public GameObject ObjRestore;

    /// <summary>
    /// Indexed by currentTab. OnError shows or hides the grandparent object of each text, not the
    /// text itself.
    /// </summary>
    public Text[] ObjError; // массив текстов ошибок

    /// <summary>
    /// One field per tab, indexed by currentTab: 0 is register, 1 is login and 2 is restore, as the
    /// tab buttons set it. Pass follows the same indexing.
    /// </summary>
    public InputField[] EMail;
    public InputField[] Pass;
    public InputField Name;

    int currentTab;
    string currentEmail;
    string currentPassword;
    string currentName;

    public string CurrentEmail
    {
        get
        {
            return currentEmail;
        }

        // Writing every field keeps what was typed when the user switches tabs. Without it, the
        // newly shown tab would show an older value.
        set
        {
            currentEmail = value;
            foreach (var em in EMail)
            {
                em.text = currentEmail;
            }
        }
    }

    public string CurrentPassword
    {
        get
        {
            return currentPassword;
        }

        set
        {
            currentPassword = value;
            foreach (var ps in Pass)
            {
                ps.text = currentPassword;
            }
        }
    }

    public string CurrentName
    {
        get
        {
            return currentName;
        }

        set
        {
            currentName = value;
            Name.text = currentName;
        }
    }

    public void OnNameChange()
    {
        CurrentName = Name.text;
    }

    /// <summary>
    /// Handles UserService.OnChange. It stores the name under the key that UI_Pnl_Top reads, so it
    /// must be saved before UpdatePilot runs.
    /// </summary>
    void onChng(UserService.UserData Dat)
    {
        PlayerPrefs.SetString("CurentName", Dat.name);
        CurrentName = Dat.name;
        UI_Pnl_Top.Instance.UpdatePilot();
    }

    public void OnPasswordChange()
    {
        CurrentPassword = Pass[currentTab].text;
    }

    public void OnEmailChange()
    {
        CurrentEmail = EMail[currentTab].text;
    }

    /// <summary>
    /// BtnRegisterTab runs first, so currentTab starts at 0. The values restored afterwards go
    /// through the setters and so fill every field.
    /// </summary>
    void Start()
    {
        BtnRegisterTab();

        UserService.OnError += OnError;
        UserService.OnRegister += onReg;
        UserService.OnLogin += onLog;
        UserService.OnChange += onChng;
        UserService.OnGetUserData += onGet;
        UserService.OnEMailRestore += onEMail;

        CurrentEmail = PlayerPrefs.GetString("CurentEmail", string.Empty);
        CurrentName = PlayerPrefs.GetString("CurentName", string.Empty);
        CurrentPassword = PlayerPrefs.GetString("CurentPassword", string.Empty);
    }

    /// <summary>
    /// The UserService events are static and outlive this panel. Without unsubscribing, they would
    /// call handlers on a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        UserService.OnError -= OnError;
        UserService.OnRegister -= onReg;
        UserService.OnLogin -= onLog;
        UserService.OnChange -= onChng;
        UserService.OnGetUserData -= onGet;
        UserService.OnEMailRestore -= onEMail;
    }

    /// <summary>
    /// Blocks repeat submits while a request is pending. OnError, onReg and onGet clear it.
    /// </summary>
    bool StartRequest;

    void onEMail()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// An empty text only hides every error box. Any other text is shown in the current tab's box.
    /// The flag is cleared in both cases, so the user can retry after a failure.
    /// </summary>
    void OnError(string TextErr = "")
    {
        foreach (var er in ObjError)
        {
            er.transform.parent.parent.gameObject.SetActive(false);
        }
        if (TextErr != string.Empty)
        {
            ObjError[currentTab].text = TextErr;
            ObjError[currentTab].transform.parent.parent.gameObject.SetActive(true);
        }
        StartRequest = false;
    }

    public void BtnLoginTab()
    {
        currentTab = 1;
        ObjRegister.SetActive(false);
        ObjRestore.SetActive(false);
        ObjLogin.SetActive(true);
    }

    public void BtnRegisterTab()
    {
        currentTab = 0;
        ObjRegister.SetActive(true);
        ObjRestore.SetActive(false);
        ObjLogin.SetActive(false);
    }

    public void BtnRestoreTab()
    {
        currentTab = 2;
        ObjRegister.SetActive(false);
        ObjRestore.SetActive(true);
        ObjLogin.SetActive(false);
    }

    public void BtnClose()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The checks run in this order: the pending guard, a reset of the errors, the name, then the
    /// password. StartRequest is set only once all of them pass.
    /// </summary>
    public void BtnRegister()
    {
        if (StartRequest)
        {
            return;
        }
        OnError(string.Empty);

        if (CurrentName == string.Empty)
        {
            OnError("Enter pilot name!");
            return;
        }
        if (CurrentName.Length > PilotNameLenght)
        {
            OnError(GameEnvironment.LocalText("AU.Err.Name"));
            return;
        }
        if (CurrentPassword.Length > PasswordLenght || CurrentPassword == string.Empty)
        {
            OnError(GameEnvironment.LocalText("AU.Err.Password"));
            return;
        }

        StartRequest = true;
        UserService.Instance.Register(CurrentEmail, CurrentPassword, CurrentName);
    }

    void onReg(UserService.UserData Dat)
    {
        // The email and name are persisted, and any stored password is deleted. SaveData then
        // pushes the name to the server.
        PlayerPrefs.SetString("Token", UserService.Token);

        PlayerPrefs.SetString("CurentEmail", CurrentEmail);
        PlayerPrefs.SetString("CurentName", CurrentName);
        PlayerPrefs.DeleteKey("CurentPassword");
        UI_Pnl_Top.Instance.UpdatePilot();

        Destroy(gameObject);
        UI_Pnl_Top.Instance.SaveData();
        StartRequest = false;
    }

    public void BtnLogin()
    {
        // The password is checked before the pending guard, so a bad password shows its error even
        // while a request is in flight.
        if (CurrentPassword.Length > PasswordLenght || CurrentPassword == string.Empty)
        {
            OnError(GameEnvironment.LocalText("AU.Err.Password"));
            return;
        }
        if (StartRequest)
        {
            return;
        }
        OnError(string.Empty);

        StartRequest = true;
        UserService.Instance.Login(CurrentEmail, CurrentPassword);
    }

    void onLog(UserService.UserData Dat)
    {
        PlayerPrefs.SetString("Token", UserService.Token);
        // The name comes from the server reply, not from the field.
        CurrentName = Dat.name;
        PlayerPrefs.SetString("CurentEmail", CurrentEmail);
        PlayerPrefs.SetString("CurentName", CurrentName);
        PlayerPrefs.DeleteKey("CurentPassword");
        StartCoroutine(LoadData());
    }

    /// <summary>
    /// The one-second wait uses real time, so Time.timeScale does not affect it. onGet handles the
    /// result of GetUserData.
    /// </summary>
    IEnumerator LoadData()
    {
        yield return new WaitForSecondsRealtime(1f);
        UserService.Instance.GetUserData();
    }

    void onGet()
    {
        // Start and OnEnable are called directly on the menu objects so they reload with the
        // user's data.
        UI_Pnl_Top.Instance.UpdatePilot();

        GameEnvironment.LoadSettings();
        GameManager.Instance.Start();
        GameManager.Instance.Main_Menu_Car_Spawn();
        Menu_Buttons.Instance.Start();
        RaceBlock[] Blk = FindObjectsOfType<RaceBlock>();
        foreach (var b in Blk)
        {
            b.Start();
        }
        UI_Pnl_NewCar[] NewCar = FindObjectsOfType<UI_Pnl_NewCar>();
        foreach (var nCar in NewCar)
        {
            nCar.OnEnable();
        }

        Destroy(gameObject);
        StartRequest = false;
    }

    /// <summary>
    /// Nothing sets StartRequest here. The OnEMailRestore event destroys the panel through onEMail.
    /// </summary>
    public void BtnRestore()
    {
        OnError(string.Empty);
        UserService.Instance.Restore(CurrentEmail);
    }

    public void BtnPrivacy()
    {
        Application.OpenURL("http://www.meltarix.com/privacy_policy/");
    }
}

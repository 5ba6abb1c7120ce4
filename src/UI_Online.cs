/*
 * Online weekly challenge screen that shows a leaderboard and lets the player watch or race a
 * listed player's ghost. Start hides the main menu, computes the week number and requests the top
 * list; GetTopList fills the rows, notes the player's row, then requests the online setup to show
 * the prize. StartView and StartEvent are coroutines that share the TrackIsLoading flag. Each
 * subscribes handlers, sends a request, and spins until a handler clears the flag, first for the
 * race setup and then for the ghost data that GetTrack writes to a temporary file. OnDestroy
 * removes every handler and restores the main menu and top panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UI_Online : MonoBehaviour
{
    static internal UI_Online Instance;
    /// <summary>
    /// MeTopIdx is the player's row in TopListItems, and RaceTopIdx is the chosen ghost's index in
    /// LastTop. Both are static so UI_OnlinePlayer can read them after this screen is gone.
    /// </summary>
    static internal int MeTopIdx = -1;
    static internal int RaceTopIdx = -1;
    public GameObject TopList;
    public GameObject TopListLoading;
    public GameObject PlayBtn;
    public GameObject Error;
    public GameObject VerError;
    public GameObject Loading;
    public GameObject StartUI;
    public UI_Online_Line[] TopListItems;
    public GameObject LoadingPref;
    public int Challenge_ID = 39;
    public Text WeekNom;
    public Image PrizeImage;

    /// <summary>
    /// Raw leaderboard from the last response, used by StartRace and UI_OnlinePlayer.
    /// </summary>
    static internal UserService.TopListItem[] LastTop;

    private void OnDestroy()
    {
        Instance = null;
        if (UI_Pnl_Top.Instance)
        {
            UI_Pnl_Top.Instance.Show();
        }
        UserService.OnError -= OnTopError;
        UserService.OnGetTopList -= GetTopList;
        UserService.OnError -= SetupError;
        UserService.OnGetOnlineSetup -= GetSetup;
        UserService.OnError -= InetError;
        UserService.OnGetGhost -= GetTrack;
        if (Main_Menu_Controller_New.Instance && Main_Menu_Controller_New.Instance.Main_Menu)
            Main_Menu_Controller_New.Instance.Main_Menu.SetActive(true);
    }

    void Start()
    {
        RaceEnvironment.OpenOnline = false;
        Main_Menu_Controller_New.Instance.Main_Menu.SetActive(false);
        UI_Pnl_Top.Instance.UpdatePilot();
        UI_Pnl_Top.Instance.Hide();
        Instance = this;
        TopList.SetActive(true);
        TopListLoading.SetActive(true);
        PlayBtn.SetActive(false);
        Loading.SetActive(false);
        Error.SetActive(false);
        DateTime dt = new DateTime(2017, 12, 11);
        // Week number is the count of whole weeks since a fixed reference day, plus 1; 15 days
        // later gives 15/7+1 = 3. WeekNom's own text is the format string and takes it as {0}.
        int Dn = ((DateTime.Today - dt).Days / 7) + 1;
        WeekNom.text = string.Format(WeekNom.text, Dn);
        // Only from a later fixed day onward is the week number sent to the service as the track
        // id.
        if (System.DateTime.Today >= new System.DateTime(2018, 1, 1))
            UserService.track = Dn.ToString();

        UserService.OnError += OnTopError;
        UserService.OnGetTopList += GetTopList;
        UserService.Instance.GetTopList();
    }

    private void GetCurrentBonus()
    {
        // Unsubscribes itself, so it runs once per setup load.
        UserService.OnGetOnlineSetup -= GetCurrentBonus;
        if (UserService.Instance.OnlineSetup == null || PrizeImage == null)
            return;
        string curBonus = UserService.Instance.OnlineSetup.OnlineBonus;
        if (string.IsNullOrEmpty(curBonus))
            return;
        if (curBonus.StartsWith("CarID"))
        {
            // "CarID" is five characters, so Substring(6) also skips one separator; "CarID_7"
            // gives 7. A non-numeric remainder makes int.Parse throw.
            int carId = int.Parse(curBonus.Substring(6));
            CarManager car = GameEnvironment.GetCarByIdx(carId);
            PrizeImage.sprite = car.CarPic;
            PrizeImage.gameObject.SetActive(true);
        }
    }

    private void OnTopError(string err)
    {
        this.StopAllCoroutines();
        if (!Error)
            return;
        // Error "AU.Err.-3" shows the version-error panel, and any other error shows the generic
        // one.
        if (err == "AU.Err.-3")
        {
            VerError.SetActive(true);
        }
        else
        {
            Error.SetActive(true);
        }
        Loading.SetActive(false);
        UI_Pnl_Top.Instance.UpdatePilot();
        UserService.OnError -= OnTopError;
        UserService.OnGetTopList -= GetTopList;
    }

    public void SetupError(string err)
    {
        Debug.LogFormat("Setup Online error = {0}", err);
        if (err == "AU.Err.-3")
        {
            VerError.SetActive(true);
        }
        else
        {
            Error.SetActive(true);
        }
        TopList.SetActive(true);
        PlayBtn.SetActive(false);
        Loading.SetActive(false);
        UI_Pnl_Top.Instance.UpdatePilot();
        UserService.OnError -= SetupError;
        UserService.OnGetOnlineSetup -= GetSetup;
        this.StopAllCoroutines();
    }

    private void GetSetup()
    {
        UserService.OnError -= SetupError;
        UserService.OnGetOnlineSetup -= GetSetup;
        // Clearing the flag releases the wait loop in StartView or StartEvent. SetupError leaves
        // the flag set and ends those loops by stopping coroutines instead.
        TrackIsLoading = false;
        Debug.LogFormat("Setup Online = {0}", "ok");
    }

    /// <summary>
    /// Shared by both coroutines and by GetSetup and GetTrack; a wait loop ends only when a handler
    /// clears this flag or an error handler stops the coroutine.
    /// </summary>
    bool TrackIsLoading;

    internal IEnumerator StartView(int userId)
    {
        TopList.SetActive(false);
        TrackIsLoading = true;
        Loading.SetActive(true);
        UserService.OnError += SetupError;
        UserService.OnGetOnlineSetup += GetSetup;
        UserService.Instance.LoadOnLineSetup(Challenge_ID);
        while (TrackIsLoading)
        {
            yield return null;
        }
        // No setup was received, so the replay is abandoned here.
        if (UserService.Instance.OnlineSetup == null)
            yield break;
        yield return new WaitForSecondsRealtime(1f);
        UserService.OnError += InetError;
        UserService.OnGetGhost += GetTrack;
        TrackIsLoading = true;
        UserService.Instance.GetGhost(userId);
        while (TrackIsLoading)
        {
            yield return null;
        }
        // GetTrack writes the ghost to this file; if the file is absent, empty ghost data is
        // treated as an error.
        string fileName = Application.persistentDataPath + "/Online";
        if (!File.Exists(fileName))
        {
            InetError(string.Empty);
            yield break;
        }
        // The record is loaded before the file is deleted, and the recorder is kept across the
        // coming scene load.
        yield return RaceRecorder.Instance.LoadRecord(fileName);
        if (File.Exists(fileName))
            File.Delete(fileName);
        DontDestroyOnLoad(RaceRecorder.Instance.gameObject);
        Loading.SetActive(false);

        RaceSetup rc = UserService.Instance.OnlineSetup;
        // Loads the setup's scene using the first complicacy entry's scene name.
        GameEnvironment.LoadLevel(rc.SceneName, rc.Complicacy[0].SceneName, LoadingPref);
        while (RaceEnvironment.isLoading)
        {
            yield return null;
        }
        // Once the level is loaded, the player car, HUD and controls are removed. The replay UI
        // and a drone camera that follows the ghost racer take over, with the RCC camera pivot
        // re-parented under the drone.
        Destroy(CarManager.Instance.gameObject);
        GameGUI.Instance.gameObject.SetActive(false);
        RCC.Instance.CarControlUI.SetActive(false);
        Instantiate(RaceRecorder.Instance.RePlayPref);
        yield return null;
        GameObject go = Instantiate(Resources.Load<GameObject>("DroneCamera"));
        DroneCamera dc = go.GetComponent<DroneCamera>();
        dc.Target = RaceRecorder.Instance.PlayRacer.transform;
        RCC_Camera.Instance.pivot.transform.SetParent(dc.CameraPos);
        RCC_Camera.Instance.pivot.transform.localPosition = Vector3.zero;
        RCC_Camera.Instance.pivot.transform.localRotation = Quaternion.identity;
        RCC_Camera.Instance.enabled = false;
        Drift_Score.Instance.enabled = false;
        BlockActivator.DeActivate();
        RaceEnvironment.OpenOnline = true;
        yield return null;
        // Every audio source is muted, then only the drone's sound is set back to full.
        AudioSource[] auso = FindObjectsOfType<AudioSource>();
        foreach (AudioSource a in auso)
            a.volume = 0;
        DroneCamera.Instance.PlaySound.pAS.volume = 1;
    }

    private void GetTopList(UserService.TopListItem[] Top)
    {
        TopListLoading.SetActive(false);
        PlayBtn.SetActive(true);
        // A null list leaves the rows untouched, but the setup is still requested below.
        if (Top != null)
        {
            LastTop = Top;
            MeTopIdx = -1;
            // n counts filled rows, so each skipped entry moves later entries up one row.
            TopListItems = GetComponentsInChildren<UI_Online_Line>();
            int n = 0;
            for (int i = 0; i < Top.Length; i++)
            {
                // Zero-score entries are skipped unless they are the player's own. The player's
                // zero-score row shows "N/A" and has no view or race buttons.
                if (Top[i].score == 0 && !Top[i].I_am)
                    continue;
                TopListItems[n].UserId = Top[i].UserId;
                TopListItems[n].Nom.text = Top[i].position.ToString();
                TopListItems[n].Name.text = Top[i].name + "";
                TopListItems[n].Score.text = Top[i].score.ToString();
                TopListItems[n].Me.SetActive(Top[i].I_am);
                TopListItems[n].View.gameObject.SetActive(!(Top[i].I_am && Top[i].score == 0));
                TopListItems[n].Race.gameObject.SetActive(!(Top[i].I_am && Top[i].score == 0));
                if (Top[i].Tag != null)
                {
                    // Each of the three icons is shown for one platform code in the entry's tag;
                    // without a tag all three are hidden.
                    TopListItems[n].Platform[0].SetActive(Top[i].Tag.Platform == 8);
                    TopListItems[n].Platform[1].SetActive(Top[i].Tag.Platform == 11);
                    TopListItems[n].Platform[2].SetActive(Top[i].Tag.Platform == 1000);
                }
                else
                {
                    TopListItems[n].Platform[0].SetActive(false);
                    TopListItems[n].Platform[1].SetActive(false);
                    TopListItems[n].Platform[2].SetActive(false);
                }
                if (Top[i].I_am)
                {
                    MeTopIdx = n;
                    if (Top[i].score == 0)
                        TopListItems[n].Nom.text = "N/A";
                    // The player's own row uses the local platform instead of the tag.
                    TopListItems[n].Platform[0].SetActive(GameEnvironment.GetPlatform() == 8);
                    TopListItems[n].Platform[1].SetActive(GameEnvironment.GetPlatform() == 11);
                    TopListItems[n].Platform[2].SetActive(GameEnvironment.GetPlatform() == 1000);
                    Debug.LogFormat("Bonus!!!! : {0}", Top[i].Bonus);
                    if (!string.IsNullOrEmpty(Top[i].Bonus) && Top[i].Bonus.StartsWith("CarID"))
                    {
                        int car_id = int.Parse(Top[i].Bonus.Substring(6));
                        ShowCar(car_id);
                    }
                }
                n++;
            }
            // Rows 0–5 whose UserId is still 0 lose their buttons and icons, so this loop expects
            // at least six rows.
            for (int i = 0; i < 6; i++)
            {
                if (TopListItems[i].UserId == 0)
                {
                    TopListItems[i].View.gameObject.SetActive(false);
                    TopListItems[i].Race.gameObject.SetActive(false);
                    foreach (GameObject go in TopListItems[i].Platform)
                        go.SetActive(false);
                }
            }
        }
        UserService.OnError -= OnTopError;
        UserService.OnGetTopList -= GetTopList;
        // After the list is shown, the setup is loaded so GetCurrentBonus can show the prize
        // image.
        UserService.OnGetOnlineSetup += GetCurrentBonus;
        UserService.Instance.LoadOnLineSetup(Challenge_ID);
    }

    private void ShowCar(int id)
    {
        CarManager car = GameEnvironment.GetCarByIdx(id);
        if (!car)
            return;
        string fn = "Car_ID_" + id.ToString();

        // A car bonus is granted once: only an unowned car is marked owned, gets its new-item
        // flags set, and is shown in a popup after one real-time second.
        if (MyPlayerPrefs.GetInt(fn + "_Owned_State", 0) == 0)
        {
            StartCoroutine(Show(1, () =>
            {
                NewItemShow.ShowCar(string.Empty, car.CarPic);
            }));
            MyPlayerPrefs.SetInt(fn + "_Owned_State", 1);
            MyPlayerPrefs.SetInt(fn + "_Show_State", 1);
            MyPlayerPrefs.SetInt("MainMenu_Show_State", 1);
        }
    }

    IEnumerator Show(float t, Action proc)
    {
        yield return new WaitForSecondsRealtime(t);
        proc();
    }

    public void BtnClose()
    {
        // If the list is still loading, its handler is removed here; OnDestroy removes the rest.
        if (TopListLoading.activeSelf)
        {
            UserService.OnGetTopList -= GetTopList;
        }
        Main_Menu_Controller_New.Instance.Main_Menu.SetActive(true);
        Destroy(gameObject);
    }

    public void BtnStart()
    {
        // Without a player row, the ghost comes from the last row; otherwise from the row above
        // the player, so MeTopIdx 3 gives row 2 and the top player races their own row 0.
        if (MeTopIdx == -1)
            StartRace(TopListItems[TopListItems.Length - 1].UserId);
        else
            StartRace(TopListItems[Mathf.Max(0, MeTopIdx - 1)].UserId);
    }

    private void GetTrack(string base64)
    {
        Debug.LogFormat("Ghost data = {0}", "Ok");
        // The ghost arrives as base64 and is decoded to the file. Empty data deletes any stale
        // file, so the caller finds none.
        if (!string.IsNullOrEmpty(base64))
            File.WriteAllBytes(Application.persistentDataPath + "/Online", Convert.FromBase64String(base64));
        else
        {
            if (File.Exists(Application.persistentDataPath + "/Online"))
                File.Delete(Application.persistentDataPath + "/Online");
            UI_Pnl_Top.Instance.UpdatePilot();
        }
        UserService.OnGetGhost -= GetTrack;
        UserService.OnError -= InetError;
        // Releases the wait loop in the running coroutine.
        TrackIsLoading = false;
    }

    private void InetError(string err)
    {
        // "AU.Err.400" while racing the player's own ghost is treated as having no ghost:
        // GetTrack(empty) clears the flag and the race continues without a file. Any other error
        // resets the screen.
        if (!LoadingSoloRace || err != "AU.Err.400")
        {
            Debug.LogFormat("Ghost error = {0}", err);
            TopList.SetActive(true);
            Error.SetActive(true);
            PlayBtn.SetActive(false);
            Loading.SetActive(false);
            UI_Pnl_Top.Instance.UpdatePilot();
            UserService.OnGetGhost -= GetTrack;
            UserService.OnError -= InetError;
            this.StopAllCoroutines();
        }else
        {
            GetTrack(string.Empty);
        }
    }

    public void StartRace(int GhostId)
    {
        // If no entry matches, RaceTopIdx keeps its earlier value.
        for (int i = 0; i < LastTop.Length; i++)
        {
            if (LastTop[i].UserId == GhostId)
            {
                RaceTopIdx = i;
                break;
            }
        }
        StartCoroutine(StartEvent(GhostId));
    }

    bool LoadingSoloRace = false;

    internal IEnumerator StartEvent(int GhostID)
    {
        // MeTopIdx is the player's row, -1 when the player isn't listed.
        LoadingSoloRace = MeTopIdx >= 0 && GhostID == TopListItems[MeTopIdx].UserId;
        TopList.SetActive(false);
        Loading.SetActive(true);
        RaceEnvironment.isRace = true;
        UserService.OnError += SetupError;
        UserService.OnGetOnlineSetup += GetSetup;
        TrackIsLoading = true;
        UserService.Instance.LoadOnLineSetup(Challenge_ID);
        while (TrackIsLoading)
        {
            yield return null;
        }
        if (UserService.Instance.OnlineSetup == null)
            yield break;
        yield return new WaitForSecondsRealtime(1f);

        TrackIsLoading = true;
        UserService.OnGetGhost += GetTrack;
        UserService.OnError += InetError;
        UserService.Instance.GetGhost(GhostID);
        while (TrackIsLoading)
        {
            yield return null;
        }

        string fileName = Application.persistentDataPath + "/Online";
        // Unlike StartView, a missing ghost file is allowed here, and the race starts without a
        // record.
        if (File.Exists(fileName))
        {
            yield return RaceRecorder.Instance.LoadRecord(fileName);
            DontDestroyOnLoad(RaceRecorder.Instance.gameObject);
            File.Delete(fileName);
        }
        Loading.SetActive(false);
        // The challenge setup UI is created under this screen and given the same challenge id.
        GameObject go = Instantiate(StartUI, this.transform);
        ChallengeSetup chs = go.GetComponent<ChallengeSetup>();
        chs.Challenge_ID = Challenge_ID;
    }
}

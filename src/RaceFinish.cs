/*
 * Runs the end-of-race results panel and decides what the player is paid. Start stops recording
 * and playback, freezes game time, mutes every AudioSource, and fills in the score, credits and
 * time. It picks the win or lose visuals and whether the double-credits button shows. For an
 * online race it saves the record, sends the score, then chains UserService callbacks
 * (OnSendTrack, then gettop, then OnGetTop) to show the new leaderboard position. Money is only
 * added in addMoney, reached through Restart, Exit, Replay or Garage, so a rewarded-ad doubling
 * must finish first to count. OnDestroy restores time scale and audio and unsubscribes every
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.Advertisements;
using SmartLocalization;

public class RaceFinish : MonoBehaviour {
    public string TitleKey= "Track.ChallengeOver";
    public string TitleKeyPractic="Track.PracticeMode";
    public Text TitleTxt;
    public Text ScoreTxt;
    public Text CreditsTxt;
    public Text TimeTxt;
    public GameObject WinObj;
    public GameObject LoseObj;
    public Image LoseImg;
    public Sprite WinPref;
    public GameObject DoubleBtn;
    public Text RewardTxt;
    public GameObject SecretCarTxt;
    public Image TitlePic;
    public PlaySound AddMoneySound;
    public PlaySound WinSound;
    public PlaySound LoseSound;
    /// <summary>
    /// Credits shown in CreditsTxt and later added to the player's money by addMoney. It starts as
    /// RaceEnvironment.RaceCredits, gains RaceEnvironment.Credits on a won race, and is doubled by
    /// TurnMoney.
    /// </summary>
    int WinMoney=0;
    /// <summary>
    /// Set by the first rewarded-ad callback, whatever its result, so any later callback returns
    /// without doing anything.
    /// </summary>
    bool DoDbl;
    
    /// <summary>
    /// Shows the error text on the online results panel, if one exists, and removes itself, so it
    /// reacts to one error at most.
    /// </summary>
    private void OnError(string Err){
        if(OnlineFinish.Instance)
            OnlineFinish.Instance.NewPosition.text=Err;
        UserService.OnError -=OnError;
    }
    /// <summary>
    /// Stores the whole list for UI_Online, then finds the first entry flagged I_am and shows its
    /// position and the play button. If no entry is flagged, MeTopIdx, the text and the button stay
    /// as they were. Both handlers are then removed, so a later top-list result is ignored.
    /// </summary>
    void OnGetTop(UserService.TopListItem[] Top){
        UI_Online.LastTop=Top;
        for(int i=0;i<Top.Length;i++){
            if(Top[i].I_am){
                UI_Online.MeTopIdx=i;
                OnlineFinish.Instance.NewPosition.text="New position "+Top[i].position;
                OnlineFinish.Instance.PlayBtn.SetActive(true);
                break;
                }
            }
        UserService.OnGetTopList-=OnGetTop;
        UserService.OnError-=OnError;
        }
    /// <summary>
    /// Runs once the track upload succeeds. It subscribes OnGetTop before starting the request, so
    /// the reply cannot arrive before a handler is attached.
    /// </summary>
    void OnSendTrack(){
        UserService.OnGetTopList+=OnGetTop;
        StartCoroutine(gettop());
        UserService.OnSendTrack -=OnSendTrack;
        }
    IEnumerator gettop(){
        // A real-time wait is needed because Start sets Time.timeScale to 0, so a scaled wait
        // would never end.
        yield return new WaitForSecondsRealtime(2);
        UserService.Instance.GetTopList();
        }
    void Start()
    {
        if(MouseCursor.Instance)
            MouseCursor.Instance.isOn=true;
        // Recording is stopped before anything else so the RecList saved below no longer grows.
        RaceRecorder.Instance.StopRec();
        RaceRecorder.Instance.StopPlay();
        DoubleBtn.SetActive(false);
        if(RaceEnvironment.isRace && RaceEnvironment.Setup.Race.OnLine) {
			// The record file name includes the challenge id, so each online challenge has one
			// file and a new run overwrites the old one.
			string fname=Application.persistentDataPath+"/Race_"+RaceEnvironment.Setup.Race.Challenge_ID.ToString();
			string fn=RaceRecorder.Instance.SaveRecord(RaceRecorder.Instance.RecList,fname);
            UserService.OnSendTrack+=OnSendTrack;
            UserService.OnError+=OnError;
			UserService.Instance.SendTrack(RaceEnvironment.RaceScore,fn);
			// The double button is first shown for online races that have a connection; the
			// branches below can turn it on again, and the mobile check at the end can turn it
			// off.
			DoubleBtn.SetActive(GameEnvironment.InternetConnect());
			}
        transform.localPosition=Vector3.zero;
        // Freezes the game while the panel is open, which is why every delay and animation here
        // uses real time. OnDestroy sets it back to 1.
        Time.timeScale=0;
        AudioSource[] sources=FindObjectsOfType<AudioSource>();
        Debug.Log("AudoiSources = " + sources.Length);
        foreach(AudioSource AS in sources) {
            AS.volume=0;
            }
        CarManager.Instance.MuteSound();
        GameGUI.Instance.Top.SetActive(false);
        GameGUI.Instance.ShootCamBtn.SetActive(false);
        RCC.Instance.CarControlUI.SetActive(false);
        ScoreTxt.text=RaceEnvironment.RaceScore.ToString()+" pts.";
        WinMoney=RaceEnvironment.RaceCredits;
        CreditsTxt.text=WinMoney.ToString()+" Cr.";
        // ElapsetTime is split into minutes, seconds and milliseconds; for 125.4567 seconds this
        // gives 2, 5 and about 456, shown as "02:05:456".
        int tm=(int)(GameGUI.Instance.ElapsetTime/60);
        int ts=(int)(GameGUI.Instance.ElapsetTime-tm*60);
        int tms=(int)((GameGUI.Instance.ElapsetTime-(int)GameGUI.Instance.ElapsetTime)*1000);
        // A lost race, or a time-limited race with no laps, shows "00" instead of milliseconds.
        if(RaceEnvironment.isRace && (!RaceEnvironment.isWin || (RaceEnvironment.TimeSeconds>0 && RaceEnvironment.Laps==0)))
            TimeTxt.text=string.Format("{0}:{1}:00",tm.ToString("00"),ts.ToString("00"));
        else
            TimeTxt.text=string.Format("{0}:{1}:{2}",tm.ToString("00"),ts.ToString("00"),tms.ToString("000"));
        if(RaceEnvironment.isRace) {
            TitleTxt.text=GameEnvironment.LocalText(TitleKey);
            TitlePic.sprite=RaceEnvironment.Setup.Race.TitlePic;
            if(!RaceEnvironment.isWin) {
                WinObj.SetActive(false);
                LoseObj.SetActive(true);
                DoubleBtn.SetActive(GameEnvironment.InternetConnect());
                }
            else {
                // When LoseImg is assigned, a win reuses the lose layout and only swaps its sprite
                // to WinPref.
                if(LoseImg) {
                    WinObj.SetActive(false);
                    LoseObj.SetActive(true);
                    LoseImg.sprite=WinPref;
                    }
                // This check runs before ShowCar marks the car as owned, so the secret-car text
                // still shows on the race that unlocks the car.
                if(SecretCarTxt) {
                    if(RaceEnvironment.SecretCarId==-1 || MyPlayerPrefs.GetInt("Car_ID_"+RaceEnvironment.SecretCarId.ToString()+"_Owned_State",0)==1)
                        SecretCarTxt.SetActive(false);
                    }
                WinMoney=WinMoney+RaceEnvironment.Credits;
                CreditsTxt.text=WinMoney.ToString()+" Cr.";
                // With no challenge prize, a won race may still be doubled through the ad button.
                if(RaceEnvironment.Credits==0)
                    DoubleBtn.SetActive(GameEnvironment.InternetConnect());
                }
            }
        else {
            TitleTxt.text=GameEnvironment.LocalText(TitleKeyPractic);
            WinObj.SetActive(false);
            LoseObj.SetActive(true);
            LoseImg.sprite=WinPref;
            // Inside a challenge level, practice shows whole seconds only, overriding the format
            // chosen above.
            if(Challenge_Level.Instance) {
                TimeTxt.text=string.Format("{0}:{1}:00",tm.ToString("00"),ts.ToString("00"));
                }
            DoubleBtn.SetActive(GameEnvironment.InternetConnect());
            }
        // This overrides every earlier choice: the double-credits button never appears off mobile
        // platforms.
        if(!Application.isMobilePlatform)
            DoubleBtn.SetActive(false);
        PlaySound snd=null;
        // Practice runs always play the win sound; only a lost race plays the lose sound.
        if(RaceEnvironment.isWin || !RaceEnvironment.isRace)
            snd=WinSound;
        else
            snd=LoseSound;
        snd.PlayClip(0,1);
        // If both secrets are unlocked, the car popup comes after 1 real second and the wheel
        // popup after 2, so they do not appear together.
        if(RaceEnvironment.isRace && RaceEnvironment.isWin) {
            if(RaceEnvironment.SecretWheelId>=0)
                ShowWheel();
            if(RaceEnvironment.SecretCarId>=0)
                ShowCar();
            }
		}
    /// <summary>
    /// Only a car that is not yet owned is revealed. It is marked owned and flagged for the garage
    /// and main menu right away, so the reward stays even if the panel closes before the delayed
    /// popup runs.
    /// </summary>
    void ShowCar() {
        string s="Car_ID_"+RaceEnvironment.SecretCarId.ToString();
        if(MyPlayerPrefs.GetInt(s+"_Owned_State",0)==0) {
            StartCoroutine(Show(1,() => {
                NewItemShow.ShowCar(string.Empty,GameEnvironment.GetCarByIdx(RaceEnvironment.SecretCarId).CarPic);
                }));
            MyPlayerPrefs.SetInt(s+"_Owned_State",1);
            MyPlayerPrefs.SetInt(s+"_Show_State",1);
            MyPlayerPrefs.SetInt("MainMenu_Show_State",1);
            }
        }
    /// <summary>
    /// SecretWheelId indexes GameManager.WheelsList directly. Only a hidden wheel is revealed: it
    /// is unhidden at once and its show-state flags are set, while the popup comes 2 real seconds
    /// later.
    /// </summary>
    void ShowWheel() {
        Wheel w=GameManager.Instance.WheelsList[RaceEnvironment.SecretWheelId];
        if(w.GetHide()) {
            w.SetHide(false);
            StartCoroutine(Show(2,() => {
                NewItemShow.ShowWheel(string.Empty,w.ShopPic);
                }));
            string s="Wheel_ID_"+RaceEnvironment.SecretWheelId.ToString();
            MyPlayerPrefs.SetInt(s+"_Show_State",1);
            MyPlayerPrefs.SetInt("MainMenu_Custom_Show_State",1);
            MyPlayerPrefs.SetInt("Custom_Wheel_Show_State",1);
            }
        }
    /// <summary>
    /// Runs proc after t real seconds, so it still fires while time scale is 0.
    /// </summary>
    IEnumerator Show(float t,Action proc) {
        yield return new WaitForSecondsRealtime(t);
        proc();
        }
    /// <summary>
    /// Unsubscribing all three handlers here keeps the static UserService events from calling a
    /// destroyed panel. Removing a handler that was never added does nothing.
    /// </summary>
    public void OnDestroy()
    {
        Time.timeScale=1;
        AudioListener.volume=GameEnvironment.SoundVolume/2;
        if(GameManager.Instance.AL) {
            AudioSource[] sources=GameManager.Instance.AL.gameObject.GetComponents<AudioSource>();
            foreach(AudioSource AS in sources) {
                AS.volume=1;
                }
            }
        UserService.OnError-=OnError;
        UserService.OnSendTrack-=OnSendTrack;
        UserService.OnGetTopList-=OnGetTop;
    }

    /// <summary>
    /// On a won race it marks the challenge as complete under a key like
    /// "Challenge_&lt;id&gt;_Complete_state" for Easy, or
    /// "Challenge_&lt;id&gt;_Normal_Complete_state" for other types; StagePnl reads these keys to
    /// unlock stages and show cups. It then adds WinMoney to the player's money, for both wins and
    /// losses, and saves.
    /// </summary>
    void addMoney() {
        if(RaceEnvironment.isRace && RaceEnvironment.isWin) {
            string tp = string.Empty;
            if(RaceEnvironment.Setup.Challenge.Type !=RaceChallengetype.Easy)
                tp="_"+RaceEnvironment.Setup.Challenge.Type.ToString();
            int wn=MyPlayerPrefs.GetInt("Challenge_"+RaceEnvironment.Challenge_ID.ToString()+tp+"_Complete_state",0);
            // The RateUs prompt is only considered the first time a challenge is completed, before
            // the key is set to 1 below. Challenge ids 9 and 17 prompt on Easy, and id 23 on
            // Normal.
            if(wn==0) {
                switch (RaceEnvironment.Challenge_ID) {
                    case 9:
                        if(RaceEnvironment.Setup.Challenge.Type == RaceChallengetype.Easy)
                            RateUs.Show(0);
                        break;
                    case 17:
                        if(RaceEnvironment.Setup.Challenge.Type == RaceChallengetype.Easy)
                            RateUs.Show(1);
                        break;
                    case 23:
                        if(RaceEnvironment.Setup.Challenge.Type == RaceChallengetype.Normal)
                            RateUs.Show(2);
                        break;
                    }
                }
            MyPlayerPrefs.SetInt("Challenge_"+RaceEnvironment.Challenge_ID.ToString()+tp+"_Complete_state",1);
            }
        GameManager.Instance.Player_Money+=WinMoney;
        GameManager.Instance.Save_Game();
        }
    /// <summary>
    /// AudioListener is muted before leaving; OnDestroy later restores its volume.
    /// </summary>
    public void Restart() {
        AudioListener.volume=0;
        StartCoroutine(Close(GameGUI.Instance.ButtonRestart));
        }
    public void Exit() {
        AudioListener.volume=0;
        StartCoroutine(Close(GameGUI.Instance.ButtonToMainMenu));
        }
    /// <summary>
    /// Money is added and saved before the exit action, which runs one frame later.
    /// </summary>
    IEnumerator Close(Action proc) {
        addMoney();
        yield return null;
        proc();
        }
    /// <summary>
    /// dblMny receives the ad result.
    /// </summary>
    public void DoubleMoney() {
        StartCoroutine(Ads.Instance.ShowRewardedAd("rewardedVideo",dblMny));
        }
    void dblMny(ShowResult result) {
        if(DoDbl)
            return;
        DoDbl=true;
        switch (result) {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // The button hides only after a finished ad; a skipped or failed ad still sets
                // DoDbl, so no second callback can double the credits.
                StartCoroutine(TurnMoney());
                DoubleBtn.SetActive(false);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
            default:
                break;
            }
        }
    /// <summary>
    /// WinMoney is doubled at the start, before the count-up, so leaving mid-animation still pays
    /// the doubled amount. The text counts from the old value to the new one over the sound clip's
    /// length, in unscaled time. For example, 150 credits and a 2-second clip show 225 after 1
    /// second and end at 300.
    /// </summary>
    IEnumerator TurnMoney() {
        yield return null;
        AddMoneySound.PlayClip(0,GameEnvironment.SoundVolume/2);
        float tm=AddMoneySound.pAS.clip.length;
        int strt=WinMoney;
        int end=WinMoney*2;
        float t=0;
        WinMoney=WinMoney*2;
        yield return null;
        while(t<tm) {
            int tek=(int)Mathf.Lerp(strt,end,t/tm);
            CreditsTxt.text=tek.ToString()+" Cr.";
            t=t+Time.unscaledDeltaTime;
            yield return null;
            }
        CreditsTxt.text=WinMoney.ToString()+" Cr.";
        }
    public void Garage() {
        // Started on GameManager rather than this panel, because Exit leads to this panel being
        // destroyed, and that would stop its own coroutines.
        GameManager.Instance.StartCoroutine(ToGarage());
        }
    IEnumerator ToGarage() {
        Exit();
        // Polls every frame until the main menu's Menu_Manager exists, then opens car selection.
        while(Menu_Manager.Instance==null)
            yield return null;
        Main_Menu_Controller_New.Instance.To_Main_Menu();
        Menu_Manager.Instance.To_Car_Selection_Menu();
        }
	public void Replay() {
		// Money is added before the replay starts.
		addMoney();
		RaceRecorder.Instance.RePlay();
		}
    }

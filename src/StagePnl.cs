/*
 * Fills one stage card from a race's difficulty entry and lets the player select that stage if it
 * is unlocked. Init reads the challenge's score, credits, time limit, laps and secret prizes into
 * the card. It also reads the saved completion keys that RaceFinish.addMoney writes, to decide the
 * lock state and the cup. Clicking passes the index to ChallengeSetup.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class StagePnl : MonoBehaviour,IPointerClickHandler {
    public Text ScoreTxt;
    public Text TimeTxt;
    public Text MoneyTxt;
    public Text CarTxt;
    public GameObject LockObj;
    public GameObject UnLockObj;
    public GameObject ActiveObj;
    public Text LapsText;
    public GameObject LapsObj;
    public GameObject TimeObj;
    public GameObject PrizObj;
    public GameObject DubbleCreditsObj;
    public GameObject CupObj;

    internal int Idx;
    internal RaceChallenge Challenge;
    /// <summary>
    /// nom must be a valid index into race.Complicacy. It is kept in Idx for the click handler and
    /// the current-stage check.
    /// </summary>
    public void Init(int nom,RaceSetup race) {
        DubbleCreditsObj.SetActive(false);
        Idx=nom;
        Challenge=race.Complicacy[Idx];
        ScoreTxt.text=Challenge.Score.ToString();
		// A stage with no credit prize shows the double-credits marker in place of the amount.
		if(Challenge.Credits==0){
            PrizObj.SetActive(false);
			DubbleCreditsObj.SetActive(true);
            }
		else
			MoneyTxt.text=Challenge.Credits.ToString();
		if(Challenge.TimeSeconds==0)
			TimeObj.SetActive(false);
		else
			TimeTxt.text=GameEnvironment.SecondToTimeStr(Challenge.TimeSeconds);
        if(Challenge.SecretCarId==-1 || MyPlayerPrefs.GetInt("Car_ID_"+Challenge.SecretCarId.ToString()+"_Owned_State",0)==1)
            CarTxt.text=string.Empty;
        else
            CarTxt.text=GameEnvironment.LocalText("#SecretCar");

        // A secret wheel that is still hidden replaces any car text with "Secret prize".
        if(Challenge.SecretWheelId >= 0) {
            if(GameManager.Instance.WheelsList[Challenge.SecretWheelId].GetHide()) {
                CarTxt.text="Secret prize";
                }
            }
		if(Challenge.Laps==0) 
			LapsObj.SetActive(false);
		else
			LapsText.text=Challenge.Laps.ToString();
        int sl=0;
        bool lvl=false;
        // Easy is always unlocked. Normal unlocks once Easy is complete (the key without a
        // suffix), and Hard unlocks once Normal is complete. The cup (lvl) shows when this
        // difficulty's own key is 1, for example "Challenge_<id>_Hard_Complete_state" for Hard.
        switch (Challenge.Type) {
			case RaceChallengetype.Easy:
                lvl=MyPlayerPrefs.GetInt("Challenge_"+race.Challenge_ID.ToString()+"_Complete_state",0)==1;
				LockObj.SetActive(false);
				UnLockObj.SetActive(true);
				break;
			case RaceChallengetype.Normal:
                sl=MyPlayerPrefs.GetInt("Challenge_"+race.Challenge_ID.ToString()+"_Complete_state",0);
                lvl=MyPlayerPrefs.GetInt("Challenge_"+race.Challenge_ID.ToString()+"_Normal"+"_Complete_state",0)==1;
				LockObj.SetActive(sl==0);
				UnLockObj.SetActive(sl==1);
				break;
			case RaceChallengetype.Hard:
                sl=MyPlayerPrefs.GetInt("Challenge_"+race.Challenge_ID.ToString()+"_Normal"+"_Complete_state",0);
                lvl=MyPlayerPrefs.GetInt("Challenge_"+race.Challenge_ID.ToString()+"_Hard"+"_Complete_state",0)==1;
				LockObj.SetActive(sl==0);
				UnLockObj.SetActive(sl==1);
                break;
		    }
        ActiveObj.SetActive(Idx==ChallengeSetup.Instance.CurrentStage);
        CupObj.SetActive(lvl);

        }
    public void OnPointerClick(PointerEventData eventData) {
        // The card's lock state is read from UnLockObj, so a locked card ignores clicks.
        if (UnLockObj.activeSelf) {
            ChallengeSetup.Instance.SetCurentStage(Idx);
            }
        }
    }

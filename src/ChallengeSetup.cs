/*
 * Builds the challenge start screen. Start takes the online race setup when the online UI exists
 * and its id matches, and otherwise the local race by index. It then shows the title, finds the
 * first stage not yet saved as complete, and clones one stage panel per stage. StartBtn copies the
 * race's filters into CarFilter's static fields and checks the selected car against them. A car
 * that passes resets and fills RaceEnvironment and loads the race scene. A car that fails gets the
 * league restriction notice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge start screen. The creator sets Challenge_ID right after Instantiate, so the
/// work is done in Start.
/// </summary>
public class ChallengeSetup : MonoBehaviour
{
    /// <summary>
    /// Set in Start, not Awake, once Challenge_ID is known.
    /// </summary>
    public static ChallengeSetup Instance;

    public int Challenge_ID;
    public StagePnl StagePref;
    public Text Title;
    public Image TitlePic;
    public GameObject LoadingPref;

    internal RaceSetup Race;
    internal RaceChallenge Challenge;
    internal int CurrentStage;

    List<StagePnl> stages = new List<StagePnl>();

    void Start()
    {
        Instance = this;
        UserService us = UserService.Instance;
        if (UI_Online.Instance && us && us.OnlineSetup != null && us.OnlineSetup.Challenge_ID == Challenge_ID)
        {
            Race = us.OnlineSetup;
        }
        else
        {
            Race = GameEnvironment.GetRaceByIdx(Challenge_ID);
        }
        if (Title)
        {
            Title.text = GameEnvironment.LocalText(Race.Title);
        }
        if (TitlePic)
        {
            TitlePic.sprite = Race.TitlePic;
        }
        // The first stage not complete, with the keys RaceFinish writes.
        CurrentStage = 0;
        // If every stage is complete, CurrentStage stays 0.
        for (int i = 0; i < Race.Complicacy.Count; i++)
        {
            RaceChallengetype tp = Race.Complicacy[i].Type;
            // For Challenge_ID 3, an Easy stage reads "Challenge_3_Complete_state", and any other
            // type adds "_" plus the type's name before "_Complete_state".
            string key = "Challenge_" + Challenge_ID + (tp == RaceChallengetype.Easy ? string.Empty : "_" + tp) + "_Complete_state";
            if (MyPlayerPrefs.GetInt(key, 0) == 0)
            {
                CurrentStage = i;
                break;
            }
        }
        foreach (RaceChallenge c in Race.Complicacy)
        {
            // The clones share the template's parent. The template is hidden afterwards, so only
            // the clones remain visible.
            GameObject go = Instantiate(StagePref.gameObject, StagePref.transform.parent);
            go.SetActive(true);
            stages.Add(go.GetComponent<StagePnl>());
        }
        StagePref.gameObject.SetActive(false);
        // This must run after the panels exist, since it initializes every one of them.
        SetCurentStage(CurrentStage);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetCurentStage(int i)
    {
        CurrentStage = i;
        // i must index Race.Complicacy, otherwise the list indexer throws.
        Challenge = Race.Complicacy[i];
        for (int j = 0; j < stages.Count; j++)
        {
            stages[j].Init(j, Race);
        }
    }

    public void StartBtn()
    {
        CarFilter.AspirationFilter = Race.AspirationFilter;
        CarFilter.OriginFilter = Race.OriginFilter;
        CarFilter.CarTypeFilter = Race.CarTypeFilter;
        CarFilter.CarEraFilter = Race.CarEraFilter;
        // A null id list becomes empty, which lets every car through.
        CarFilter.CarIdFilters = Race.CarIdFilters ?? new int[0];
        CarManager car = GameEnvironment.GetCarByIdx((int)GameManager.Instance.Selected_Car_ID);
        // A filter at None, a negative era or an empty id list lets every car through.
        if ((CarFilter.AspirationFilter == Aspiration.none || car.aspiration == CarFilter.AspirationFilter)
            && (CarFilter.OriginFilter == CarOrigin.None || car.Car_Origin == CarFilter.OriginFilter)
            && (CarFilter.CarTypeFilter == CarType.None || car.car_type == CarFilter.CarTypeFilter)
            && (CarFilter.CarEraFilter < 0 || car.car_era == CarFilter.CarEraFilter)
            && (CarFilter.CarIdFilters.Length == 0 || Array.IndexOf(CarFilter.CarIdFilters, car.Car_ID) >= 0))
        {
            // Reset runs before Init so no state from an earlier race carries into this one.
            RaceEnvironment.Reset();
            RaceEnvironment.Init(this);
            GameEnvironment.LoadLevel(Race.SceneName, Challenge.SceneName, LoadingPref);
        }
        else if (leagueSetup.Instance)
        {
            // When the car fails and no leagueSetup exists, the button does nothing.
            leagueSetup.Instance.ShowRestriction();
        }
    }
}

/*
 * Serializable data for one race: its scene, title, start and finish UI, online flag, car filters,
 * a list of challenge variants, bonus and hit penalty. Each RaceChallenge sets its type, laps,
 * scene, score, time in seconds, credits and an optional secret car and wheel.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RaceSetup
{
	public int Challenge_ID;

	public string Title;

	public Sprite TitlePic;

	public string SceneName;

	public GameObject StartUI;

	public GameObject FinishUI;

	public bool OnLine = false;

	public int CarEraFilter = -1;
	public CarOrigin OriginFilter;
	public Aspiration AspirationFilter;
	public CarType CarTypeFilter;
	public int[] CarIdFilters;

	

	public List<RaceChallenge> Complicacy;

	public string OnlineBonus;

  

	public int HitPenalty = 100;

}

[System.Serializable]
public class RaceChallenge
{

	public RaceChallengetype Type;

	public int Laps;

	public string SceneName;

	public int Score = 1000;

	public int TimeSeconds = 180;

	public int Credits = 5000;

    public int SecretCarId = -1;
    public int SecretWheelId = -1;
  
}

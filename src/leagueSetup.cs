/*
 * Keeps one registered leagueSetup: enabling one disables the previously registered one, and
 * disabling clears Instance and shows Menu again. EventBtn hides Menu and spawns the race's own
 * start UI, or the challenge prefab, as a child, then hands it the race index.
 */
using UnityEngine;

public class leagueSetup : MonoBehaviour {

	public static leagueSetup Instance;

	public GameObject Menu;
	public GameObject RestrictionPref;
	public GameObject ChallengePref;
	public GameObject LoadingPref;
	GameObject Restriction;
	public void OnDisable(){
		if ( Instance == this )
			Instance = null;
		Menu.SetActive(true);
	}

	public void ShowRestriction(){
		// Creates the panel only if none exists, so repeated calls don't stack copies.
		if (!Restriction){
			Restriction = GameObject.Instantiate(RestrictionPref);
			Restriction.transform.SetParent(transform);
			Restriction.transform.localScale = Vector3.one;
			Restriction.transform.localPosition = Vector3.zero;
		}
	}
	public void HideRestriction(){
		Destroy(Restriction);
	}

	public void OnEnable(){
		if ( Instance )
			Instance.gameObject.SetActive(false);
		Instance = this;
	}
	public void EventBtn(int Idx)
	{
		Menu.SetActive(false);
		RaceSetup race = GameEnvironment.GetRaceByIdx(Idx);

		GameObject go;
		if ( race.StartUI ){
			go = GameObject.Instantiate(race.StartUI);
		}else {
		go = GameObject.Instantiate(ChallengePref);
		}
		go.transform.SetParent(transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;

		// The spawned prefab must carry a ChallengeSetup component.
		ChallengeSetup cs = go.GetComponent<ChallengeSetup>();
		cs.Challenge_ID = Idx;
	}

	public void Reject()
	{
		GameManager.Instance.PlaySound(GameManager.Instance.GUIReject);
	}
}

/*
 * Shows the cup object only when this challenge's saved complete state is 1, then removes the
 * component.
 */
using UnityEngine;

public class RaceComplete : MonoBehaviour
{
	public GameObject Cup;

	public int Challenge_ID;
	void Start()
	{
		Cup.SetActive(MyPlayerPrefs.GetInt("Challenge_" + Challenge_ID.ToString() + "_Complete_state", 0) == 1);
		Destroy(this);
	}

}

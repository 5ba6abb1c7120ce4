/*
 * Keeps a list of race setups on a component that also runs in edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class RaceList : MonoBehaviour
{
	public List<RaceSetup> Race;
	void Start()
	{

    }

}

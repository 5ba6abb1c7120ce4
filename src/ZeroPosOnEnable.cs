/*
 * Moves this object to the local position Pos every time it is enabled.
 */
using UnityEngine;

public class ZeroPosOnEnable : MonoBehaviour
{

	public Vector3 Pos;

	void OnEnable(){
		transform.localPosition = Pos;
	}
}

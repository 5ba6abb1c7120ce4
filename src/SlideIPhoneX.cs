/*
 * Removes the component as soon as it starts and does nothing else.
 */
using UnityEngine;

public class SlideIPhoneX : MonoBehaviour
{
	public Vector2 Dir;
	void Start()
	{
        Destroy(this);
	}
}

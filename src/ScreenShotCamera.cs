/*
 * While this rig exists, the main camera is parented to it at its origin. When the rig is
 * destroyed, the camera returns to its old parent, position and rotation, and the menu manager's
 * camera transform, cleared in the meantime, is restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotCamera : MonoBehaviour
{
	Camera cam;

	Vector3 pos;

	Quaternion rot;

	Transform par;

	void Start()
	{
		cam = Camera.main;
		par = cam.transform.parent;
		pos = cam.transform.position;
		rot = cam.transform.rotation;
		if (Menu_Manager.Instance) Menu_Manager.Instance.Menu_Camera_Transform = null;
		cam.transform.SetParent(transform);
		cam.transform.localPosition = Vector3.zero;
		cam.transform.localRotation = Quaternion.identity;
	}

	void OnDestroy()
	{
		cam.transform.SetParent(par);
		cam.transform.position = pos;
		cam.transform.rotation = rot;
		if (Menu_Manager.Instance) Menu_Manager.Instance.Menu_Camera_Transform = cam.transform;

	}
}

/*
 * Orbits a camera rig around its pivot from mouse or touch input, and also zooms, pans, twists and
 * dollies the camera. Update sends each frame to the mobile or PC handler unless a slider is held.
 * Each handler runs one gesture and clears the other gestures' flags, so a gesture that starts
 * again records a fresh starting point. Dragging rotates this object's transform, while zoom, pan
 * and dolly act on m_Camera. Start hands Target and swipe timing to a sibling Swipe component and
 * forces the cursor on; OnDestroy restores the saved cursor state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour {
	/// <summary>
	/// When false, Start hides the roll slider and SetRoll ignores every call.
	/// </summary>
	public bool m_UseRollSlider = true;
	public Camera m_Camera;
	[Header("Скорость вращения")]
	public float m_RotationSpeed = 90f;
	public Transform Target;
	[Header("длительность вращения после свайпа")]
	public float m_SwipeRotationTime = 1f;
	[Header("отдача назад")]
	public float m_Recoil = 0.3f;
	[Header("максимальные углы наклона камеры")]
	public float m_MaxRollAngle = 45f;
	public Slider m_RollSlider;
	[Header("максимальная высота положения камеры")]
	public float m_MaxUpAngle = 45f;
	[Header("максимальнoe опускание положения камеры")]
	public float m_MaxDownAngle;
	public float MinFov = 10f;
	public float MaxFov = 120f;

	/// <summary>
	/// Each flag means that gesture has already recorded its start point. Clearing it makes the
	/// next frame record the start again instead of jumping from a stale one.
	/// </summary>
	bool m_InDrag;
	bool m_InZoom;
	bool m_InDolly;
	/// <summary>
	/// FOV degrees per unit of mouse scroll.
	/// </summary>
	float mZoomSmoosh = 1.5f;
	/// <summary>
	/// Finger distance from the previous frame; the pinch ratio divides it by the current distance.
	/// </summary>
	float m_ZoomDelta;
	float m_ZoomFov;
	Vector2 m_DragStart;
	Vector2 m_DollyStart;
	/// <summary>
	/// Roll set by SetRoll, written back as z after each drag step.
	/// </summary>
	float m_Roll;
	bool m_InSlider;
	/// <summary>
	/// Cursor state saved in Start and restored in OnDestroy.
	/// </summary>
	bool ShowCursor;
	private void OnDestroy() {
		if (MouseCursor.Instance) {
			MouseCursor.Instance.isOn = ShowCursor;
		}
	}
	void Start () {
		// Replaces any camera assigned in the Inspector.
		m_Camera = Camera.main;
		if (MouseCursor.Instance) {
			ShowCursor = MouseCursor.Instance.isOn;
			MouseCursor.Instance.isOn = true;
		}
		if(m_RollSlider) {
			if(!m_UseRollSlider) {
				m_RollSlider.gameObject.SetActive(false);
			} else {
				// Symmetric slider range: 45 gives −45..45.
				m_RollSlider.minValue = -m_MaxRollAngle;
				m_RollSlider.maxValue = m_MaxRollAngle;
			}
		}
		Swipe swipe = GetComponent<Swipe>();
		if (swipe) {
			swipe.Target = Target;
			swipe.SetRotationTimeAndRecoil(m_SwipeRotationTime, m_Recoil);
		}
	}
	/// <summary>
	/// Changes only the z angle of this transform and keeps x and y.
	/// </summary>
	public void SetRoll(float roll) {
		if(!m_UseRollSlider) {
			return;
		}
		m_Roll = roll;
		Vector3 euler = transform.eulerAngles;
		euler.z = m_Roll;
		transform.eulerAngles = euler;
	}
	void UpdateDrag() {
		if (!m_InDrag) {
			if (Input.touchCount > 0) {
				m_DragStart = Input.GetTouch(0).position;
			} else {
				m_DragStart = Input.mousePosition;
			}
			m_InDrag = true;
		} else {
			// The start point is reset after every applied move, so this is the motion since the
			// last frame and rotation builds up step by step.
			Vector2 vecDelta = -m_DragStart;
			if (Input.touchCount > 0) {
				vecDelta += Input.GetTouch(0).position;
			} else {
				vecDelta += (Vector2)Input.mousePosition;
			}
			if (vecDelta != Vector2.zero) {
				// A drag across the full screen width turns by m_RotationSpeed degrees. For
				// example, 480 px on a 1920 px screen at 90 turns 22.5°.
				float deltaX = vecDelta.x * m_RotationSpeed / Screen.width;
				float deltaY = vecDelta.y * m_RotationSpeed / Screen.height;
				Vector3 euler = transform.eulerAngles;
				euler.y += deltaX;
				transform.eulerAngles = euler;			
				// eulerAngles reports 0..360, so 350 becomes −10; otherwise a negative lower limit
				// would clamp it wrongly.
				if(euler.x > 180f) {
					euler.x -= 360f;
				}
				euler.x -= deltaY;
				Debug.Log("euler.x "  +euler.x);

					 euler.x = Mathf.Clamp(euler.x, m_MaxDownAngle, m_MaxUpAngle); // Не допускать вращение вверх и вниз выходящее за ограничение

				Debug.Log("euler.x " +euler.x+" "+m_MaxDownAngle+" "+m_MaxUpAngle);
				transform.eulerAngles = euler;			
				// Reapplies the stored roll, since the angles read back may carry a different z.
				euler.z = m_Roll;
				transform.eulerAngles = euler;			
				if (Input.touchCount > 0) {
					m_DragStart = Input.GetTouch(0).position;
				} else {
					m_DragStart = Input.mousePosition;
				}
			}
		}
	}
	/// <summary>
	/// Touch midpoint, or mouse position, from the previous frame; pan and right-button roll are
	/// measured from it.
	/// </summary>
	Vector2 lt;
	/// <summary>
	/// Vector between the two touches on the previous frame, used to measure twist.
	/// </summary>
	Vector3 dir0;
	float delta;
	float Angle;
	void UpdateZoom() {
		if (!m_InZoom) {
			m_ZoomFov = m_Camera.fieldOfView;
			if (Input.touchCount > 0) {
				// Reads two touches; on mobile this runs only when exactly two are down.
				m_ZoomDelta = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
				lt = (Input.GetTouch(0).position + Input.GetTouch(1).position) / 2f;
				dir0 = Input.GetTouch(0).position - Input.GetTouch(1).position;
			} else {
				lt = Input.mousePosition;
				// The first scroll frame already zooms, so a single scroll notch still changes the
				// FOV.
				m_ZoomFov -= Input.mouseScrollDelta.y * mZoomSmoosh;
				m_ZoomFov = Mathf.Clamp(m_ZoomFov, MinFov, MaxFov);
				m_Camera.fieldOfView = m_ZoomFov;
			}
			m_InZoom = true;
		} else {
			Vector2 deltaVec = Vector2.zero;
			if (Input.touchCount > 0) {
				delta = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
				// Midpoint shift times 0.1 becomes degrees of pitch and yaw in the Rotate call
				// below.
				deltaVec = (lt - (Input.GetTouch(0).position + Input.GetTouch(1).position) / 2f) * 0.1f;
				Vector3 vec = Input.GetTouch(0).position - Input.GetTouch(1).position;
				// Signed angle of each finger vector from +x, with the sign taken from y. Their
				// difference is the twist since the last frame: (1,0) then (0,1) gives Angle 90.
				float a0 = Vector3.Angle(dir0, Vector3.right);
				a0 *= Mathf.Sign(dir0.y);
				float a1 = Vector3.Angle(vec, Vector3.right);
				a1 *= Mathf.Sign(vec.y);
				Angle = a1 - a0;				
				lt = (Input.GetTouch(0).position + Input.GetTouch(1).position) / 2f;
				dir0 = vec;
				// Spreading the fingers lowers the FOV. For example, 200 to 250 px turns FOV 60
				// into 48.
				m_ZoomFov *= m_ZoomDelta / delta;				
			} else {
				m_ZoomFov -= Input.mouseScrollDelta.y * mZoomSmoosh;
				// Middle button pans; right button twists by horizontal mouse motion.
				if (Input.GetMouseButton(2)) {
					deltaVec = (lt - (Vector2)Input.mousePosition) * 0.1f;
				}
				Angle = 0;
				if (Input.GetMouseButton(1)) {
					Angle = ((lt - (Vector2)Input.mousePosition) * 0.1f).x;
				}
				lt = Input.mousePosition;
			}
			m_ZoomFov = Mathf.Clamp(m_ZoomFov, MinFov, MaxFov);
			m_Camera.fieldOfView = m_ZoomFov;
			m_Camera.transform.Rotate(deltaVec.y, -deltaVec.x, -Angle);
			// Keeps the current distance so the next ratio is relative to this frame.
			m_ZoomDelta = delta;
		}
	}
	void UpdateDolly() {		
		if (!m_InDolly) {					
			// Dolly is reached only with three touches.
			m_DollyStart= Input.GetTouch(0).position;
			m_InDolly= true;
		} else {
			float value = Input.GetTouch(0).position.y - m_DollyStart.y;
			Vector3 cameraPosition = m_Camera.transform.localPosition;
			// A swipe across the full screen height moves the camera 10 units along local z, kept
			// within −15..−3.
			cameraPosition.z += 10f / Screen.height * value;
			cameraPosition.z = Mathf.Clamp(cameraPosition.z, -15f, -3f);
			m_Camera.transform.localPosition = cameraPosition;			
			m_DollyStart = Input.GetTouch(0).position;
		}		
	}
	void UpdateUserInput() {	
		// The path is chosen by platform, not by touch support; other platforms read the mouse.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			UpdateMobileInput();
		} else {
			UpdatePCInput();
		}		
	}
	void UpdatePCInput() {		
		if (Input.GetMouseButton(0)) {
			UpdateDrag();			
			m_InZoom = false;
			m_InDolly = false;
		} else if (Input.mouseScrollDelta.y != 0 || Input.GetMouseButton(2) || Input.GetMouseButton(1)) {
			UpdateZoom();
			m_InDrag= false;
			m_InDolly= false;
		} else {
			m_InDrag= false;
			m_InZoom = false;
			m_InDolly= false;
		}
	}
	void UpdateMobileInput(){
		if (Input.touchCount == 1) {
			UpdateDrag();			
			m_InZoom= false;
			m_InDolly= false;
		} else if (Input.touchCount == 2) {
			UpdateZoom();
			m_InDrag= false;
			m_InDolly= false;
		} else if (Input.touchCount == 3) {
			UpdateDolly();
			m_InDrag= false;
			m_InZoom= false;
		} else {
			m_InDrag= false;
			m_InZoom= false;
			m_InDolly= false;
		}
	}
	/// <summary>
	/// While set, Update skips all input, so moving the slider does not also orbit the camera.
	/// </summary>
	public void OnEnterSlider() {
		m_InSlider= true;
	}
	public void OnExitSlider() {
		m_InSlider= false;
	}
	void Update () {	
		if(m_InSlider) {
			return;
		}
		UpdateUserInput();
	}
}

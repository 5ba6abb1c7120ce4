/*
 * Detects quick horizontal swipes and then spins this object about y at a speed that falls
 * linearly to zero. Update marks a touch start on Began. On Ended it tests time and distance and
 * passes a qualifying swipe to DoSwipe, which sets the starting speed and its decay.
 * UpdateRotation applies both every frame. SetRotationTimeAndRecoil sets how long the spin lasts.
 */
using UnityEngine;

public class Swipe : MonoBehaviour
{

	private Vector2 fingerStartPos = Vector2.zero;
	private float fingerStartTime = 0.0f;
	/// <summary>
	/// A swipe must travel more than 50 px in under 0.5 s.
	/// </summary>
	float minSwipeDist = 50.0f;
	float maxSwipeTime = 0.5f;
	bool isSwipe;

	public Transform Target;
	// Вращение за один секунду в градусах
	float m_RotSpeed;
	// Уменьшение скорости вращения за секунду
	float m_RotDump;
	// на какое время должно рассчитываться целевое вращение
	float m_RotTime = 1f;
	float m_Recoil;
	bool m_SwipeRight;

	void DoSwipe(bool bSwipeRight, float gestureTime, float gestureDist) {
		m_SwipeRight = bSwipeRight;
		// A zero time would divide by zero, so the spin is cancelled instead.
		if (gestureTime <= 0 || m_RotTime <= 0) {
			m_RotSpeed = 0;
			return;
		}
		// A swipe across the full screen width counts as 90°. For example, 540 px on a 1080 px
		// screen in 0.25 s gives 180°/s; with m_RotTime 0.7 it decays at about 257°/s² and turns
		// 63° in total.
		float n = 90f * gestureDist / Screen.width;
		m_RotSpeed = n / gestureTime;
		m_RotDump = m_RotSpeed / m_RotTime;
	}
	// плавное вращение после свайпа
	void UpdateRotation() {
		if (m_RotSpeed > 0) {
			Debug.Log("UpdateRotation");
			Vector3 euler = transform.eulerAngles;
			if (m_SwipeRight) {
				euler.y += m_RotSpeed * Time.deltaTime;
			} else {
				euler.y -= m_RotSpeed * Time.deltaTime;
			}
			transform.eulerAngles = euler;
			// Speed may dip below zero on the last frame, which stops the spin through the check
			// above.
			m_RotSpeed -= m_RotDump * Time.deltaTime;
		}
	}
	// Update is called once per frame
	void Update()
	{
		if (Input.touchCount>0) {
			foreach (Touch touch in Input.touches) {
				switch (touch.phase) {
				case TouchPhase.Began:
					isSwipe = true;
					fingerStartTime = Time.time;
					fingerStartPos = touch.position;
					break;
				case TouchPhase.Canceled:
					isSwipe= false;
					break;
				case TouchPhase.Ended:
					float gestureTime = Time.time - fingerStartTime;
					float gestureDist = (touch.position - fingerStartPos).magnitude;							 			
					if (isSwipe && (gestureTime < maxSwipeTime) && (gestureDist > minSwipeDist)) {
						Vector2 direction = touch.position - fingerStartPos;
						Vector2 swipeType = Vector2.zero;					
						// Only mostly horizontal swipes set swipeType; vertical ones leave it zero
						// and are ignored.
						if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
							swipeType= Vector2.right * Mathf.Sign(direction.x);
						}
						if (swipeType.x != 0.0f) {
							if (swipeType.x > 0.0f) {
								DoSwipe(true, gestureTime, gestureDist);
							} else {
								DoSwipe(false, gestureTime, gestureDist);
							}
						}
					}
					break;		
				}
			}
		}
		UpdateRotation();
	}
	// для вращения после свайпа
	public void SetRotationTimeAndRecoil(float swipeRotationTime, float recoil) {
		// Spin time is shortened by the recoil fraction, e.g. 1 s and 0.3 give 0.7 s.
		m_RotTime = swipeRotationTime * (1f - recoil);
		m_Recoil = recoil;
	}
}

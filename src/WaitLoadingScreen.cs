using UnityEngine;
using UnityEngine.Events;

public class WaitLoadingScreen : MonoBehaviour
{

	float t;
	public float WaitTime = 10f;
	public UnityEvent OnEndWait;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Unscaled time, so the wait still ends while Time.timeScale is 0.
		t += Time.unscaledDeltaTime;
		if (	t >= WaitTime ) {
			OnEndWait.Invoke();
			// Once: the component turns itself off after the event.
			enabled = false;
		}
	}
}

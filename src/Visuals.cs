/*
 * On mobile platforms, switches the main camera's vignette and motion-blur effects from flags
 * stored in MyPlayerPrefs; on other platforms it destroys its own GameObject. Start reads both
 * flags, defaulting to 0 (off), and applies them. Each Change_ method flips its flag between 0 and
 * 1, saves it and reapplies it. A stored value other than 0 or 1 is left unchanged by the toggles
 * and counts as off.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Visuals : MonoBehaviour
{

	public GameObject Main_Camera;
	public int Viginette_Effect;
	public int MotionBlur_Effect;
	private AmplifyMotionEffect am;
	private VignetteAndChromaticAberration va;

	// Use this for initialization
	void Start () {
		if ( Application.isMobilePlatform == false ) {
			// Removes the whole GameObject, so neither toggle exists off mobile.
			Destroy(gameObject);
		} else {
			Main_Camera = Camera.main.gameObject;

			// The State methods expect both components to exist on the main camera.
			va = Main_Camera.GetComponent<VignetteAndChromaticAberration>();
			am = Main_Camera.GetComponent<AmplifyMotionEffect>();

			Viginette_Effect = MyPlayerPrefs.GetInt("Viginette_Effect", 0);
			MotionBlur_Effect = MyPlayerPrefs.GetInt("MotionBlur_Effect", 0);

			Viginette_Effect_State();
			MotionBlur_Effect_State();
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void Change_Visuals_Viginette() {
		if ( Viginette_Effect == 1 ) {
			Viginette_Effect = 0;
			MyPlayerPrefs.SetInt("Viginette_Effect", 0);
			Debug.Log("Vig_Off");
			Viginette_Effect_State();
		} else if (Viginette_Effect == 0) {
			Viginette_Effect = 1;
			MyPlayerPrefs.SetInt("Viginette_Effect", 1);
			Debug.Log("Vig_On");
			Viginette_Effect_State();
		}
	}

	public void Change_Visuals_MotionBlur() {
		if ( MotionBlur_Effect == 1 ) {
			MotionBlur_Effect = 0;
			MyPlayerPrefs.SetInt("MotionBlur_Effect", 0);
			Debug.Log("Vig_Off");
			MotionBlur_Effect_State();
		} else if (MotionBlur_Effect == 0) {
			MotionBlur_Effect = 1;
			MyPlayerPrefs.SetInt("MotionBlur_Effect", 1);
			Debug.Log("Vig_On");
			MotionBlur_Effect_State();
		}
	}

	public void Viginette_Effect_State() {
		// Saves the flag again even when it is unchanged; the motion-blur version leaves saving to
		// its caller.
		MyPlayerPrefs.SetInt("Viginette_Effect", Viginette_Effect);

		va.enabled = (Viginette_Effect == 1); // Вроде как работает. Включается при == 1, выключается при == 0
	}

	public void MotionBlur_Effect_State() {
		am.enabled = (MotionBlur_Effect == 1); // Вроде как работает. Включается при == 1, выключается при == 0
	}
}

/*
 * Runs a photo mode. The first press of the camera button saves the time scale, can pause time and
 * sound, hides the listed objects and spawns the camera rig at the player's car. Later presses
 * play a sound and share a shot through NativeShare, with a watermark chosen by screen width. Exit
 * restores everything and also runs when the component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShot : MonoBehaviour
{
	public GameObject CamPrefab;
	public GameObject ExitBtn;
	public GameObject CamBtn;
	public GameObject[] HideObj;
	public Texture2D[] WaterMark;
	public Texture2D WaterMarkSteam;
	public PlaySound FotoSound;

	public bool pause;

	float tmScale;

	bool CamOn;

	GameObject CamCont;

private Resolution SetRes;

	void OnDisable()
	{
		Exit();
	}

	public void CameraBtn()
	{
		if (CamOn)
		{
			CamBtn.SetActive(false);
			ExitBtn.SetActive(false);
			// The watermark depends on the starting screen width: below 1000, below 1300, below
			// 1900, or wider. A width of 1280 picks index 1.
			if (GameEnvironment.StartRes.width < 1000)  NativeShare.Instance.WaterMark = WaterMark[0];
			else if (GameEnvironment.StartRes.width < 1300)  NativeShare.Instance.WaterMark = WaterMark[1];
			else if (GameEnvironment.StartRes.width < 1900)  NativeShare.Instance.WaterMark = WaterMark[2];
			else NativeShare.Instance.WaterMark = WaterMark[3];
			FotoSound.Play();

			SetRes = Screen.currentResolution;

			// On mobile, the starting resolution is set back for the shot when it differs.
			// ShowButtons restores the saved resolution after 0.2 s of real time.
			if (Application.isMobilePlatform && GameEnvironment.StartRes.width != SetRes.width)
			{
				Screen.SetResolution(GameEnvironment.StartRes.width, GameEnvironment.StartRes.height, true);
			}
			NativeShare.Instance.Share();
			StartCoroutine(ShowButtons(0.2f));
		}
		else
		{
			tmScale = Time.timeScale;
			if (pause)
			{
				Time.timeScale = 0;
				AudioListener.volume = 0;
			}
			CamOn = true;
			ExitBtn.SetActive(CamOn);
			foreach (GameObject o in HideObj) o.SetActive(!CamOn);
			CamCont = Instantiate(CamPrefab);
			CamCont.transform.position = CarManager.Instance.transform.position;
		}
	}

	IEnumerator ShowButtons(float tm)
	{
		yield return new WaitForSecondsRealtime(tm);
		showBtn();
		if (Application.isMobilePlatform && GameEnvironment.StartRes.width != SetRes.width)
		{
			Screen.SetResolution(SetRes.width, SetRes.height, true);
		}
		NativeShare.Instance.isProcessing = false;
	}

	void showBtn()
	{
		CamBtn.SetActive(true);
		ExitBtn.SetActive(true);
	}

	public void Exit()
	{
		// tmScale is 0 until photo mode has been entered, so an early Exit from OnDisable leaves
		// time alone. Sound comes back at half the SoundVolume.
		if (pause && tmScale > 0)
		{
			Time.timeScale = tmScale;
			AudioListener.volume = GameEnvironment.SoundVolume / 2;
		}
		CamOn = false;
		CamBtn.SetActive(true);
		ExitBtn.SetActive(false);
		foreach (GameObject o in HideObj) if (o) o.SetActive(true);
		if (CamCont) Destroy(CamCont);
	}
}

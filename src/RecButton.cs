/*
 * Toggles a record button's icon between a paused and a recording colour. Each press swaps the
 * click handler so the next press does the opposite, and it starts in the paused state. While
 * recording, the icon blinks every half second of real time. On platforms other than iPhone and
 * the Windows editor, the component removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecButton : MonoBehaviour
{
	public Color PauseColor = Color.green / 2;
	public Color RecordColor = Color.red / 2;
	public Image RecIco;
	Button btn;
	void Start()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer &&
			Application.platform != RuntimePlatform.WindowsEditor)
		{
			Destroy(this);
			return;
		}
		btn = GetComponent<Button>();
		StopRec();
	}

	public void StartRec()
	{
		RecIco.color = RecordColor;
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(StopRec);
		StopAllCoroutines();
		StartCoroutine(Blink());
	}

	public void StopRec()
	{
		RecIco.color = PauseColor;
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(StartRec);
		StopAllCoroutines();
		RecIco.gameObject.SetActive(true);
	}

	IEnumerator Blink()
	{
		bool show = true;
		while (true)
		{
			yield return new WaitForSecondsRealtime(0.5f);
			show = !show;
			RecIco.gameObject.SetActive(show);
		}
	}


}

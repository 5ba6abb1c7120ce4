/*
 * On each start except the first since the app launched, waits for the ad service and shows an ad.
 * If no ad is still showing afterwards, it adds one to the visit count in PlayerPrefs and spawns
 * the banner whose Count matches the new total, where its platform list allows it. The object
 * destroys itself in every case.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


[System.Serializable]
public class BannerCount
{
	public int Count;
	public GameObject Prefab;
}

public class ShowBanner : MonoBehaviour
{
	static bool FirstTime = true;
	public BannerCount[] list;



	void Start()
	{
		if (FirstTime)
		{
			FirstTime = false;
			Destroy(gameObject);
			return;
		}

		StartCoroutine(ShowAd());
	}

	IEnumerator ShowAd()
	{
		while (Ads.Instance == null) yield return null;
		yield return Ads.Instance.ShowAd();
		if (Ads.Instance.IsShowing)
		{

			Destroy(gameObject);
			yield break;
		}

		int sc = PlayerPrefs.GetInt("ShowCount", 0) + 1;

		foreach (BannerCount b in list)
		{
			if (b.Count == sc)
			{
				UI_Pnl_Baner baner = b.Prefab.GetComponent<UI_Pnl_Baner>();
				foreach (RuntimePlatform p in baner.EnablePlatform)
				{
					if (p == Application.platform || Application.platform == RuntimePlatform.WindowsEditor) 
					{
						Instantiate(b.Prefab);
						break;
					}
				}
				break;
			}
		}
		PlayerPrefs.SetInt("ShowCount", sc);
		Destroy(gameObject);
	}
}

// Stand-in for the game's ad service over Unity Ads: no ad network; each ad answers Ads.NextResult after one frame.
using System;
using System.Collections;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
}

public class Ads : MonoBehaviour
{
    public static UnityEngine.Advertisements.ShowResult NextResult = UnityEngine.Advertisements.ShowResult.Failed;
    static Ads instance;
    // made on first use, unless the scene has one
    public static Ads Instance
    {
        get
        {
            if (!instance) { instance = new GameObject("Ads").AddComponent<Ads>(); DontDestroyOnLoad(instance.gameObject); }
            return instance;
        }
    }
    public bool IsShowing;

    void Awake() { if (!instance) instance = this; }

    // a shown ad stays on screen until the frame after ShowAd ends
    public IEnumerator ShowAd()
    {
        IsShowing = NextResult != UnityEngine.Advertisements.ShowResult.Failed;
        yield return null;
        if (IsShowing) StartCoroutine(Close());
    }

    IEnumerator Close()
    {
        yield return null;
        IsShowing = false;
    }

    public IEnumerator ShowRewardedAd(string placement, Action<UnityEngine.Advertisements.ShowResult> callback)
    {
        UnityEngine.Advertisements.ShowResult r = NextResult;
        IsShowing = r != UnityEngine.Advertisements.ShowResult.Failed;
        yield return null;
        IsShowing = false;
        callback?.Invoke(r);
    }
}

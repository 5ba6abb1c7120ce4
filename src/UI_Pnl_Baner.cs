/*
 * Promotional banner that shows the Russian sprite when the system language is Russian. Yes opens
 * URL if one is set, invokes OnYes and closes. Closing plays the animator's hide state and
 * destroys the banner after a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Pnl_Baner : MonoBehaviour
{
    public Animator Anim;
    public string URL;
    public UnityEvent OnYes;
    public Image Img;
    public Sprite Rus;
    public RuntimePlatform[] EnablePlatform;

    public void OnEnable()
    {
        if(Rus && Img && Application.systemLanguage == SystemLanguage.Russian)
        {
            Img.sprite = Rus;
        }
    }

    public void Yes()
    {
        if (URL != string.Empty)
        {
            Application.OpenURL(URL);
        }
        OnYes.Invoke();
        No();
    }

    public void No()
    {
        StartCoroutine(Close());
    }

    private IEnumerator Close()
    {
        // Without an animator the banner is destroyed at once.
        if (Anim)
        {
            Anim.SetBool("show", false);
            yield return new WaitForSeconds(1);
        }
        Destroy(gameObject);
    }
}

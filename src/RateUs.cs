/*
 * Shows a rate-the-game prompt image that survives scene changes but only appears in the scene
 * with build index 1. Show creates it from a Resources prefab and picks its image by index; Start
 * and OnLevelWasLoaded reveal the panel after a real-time delay once index 1 is active. Rate opens
 * the store link for the current platform, and both Rate and Close destroy the prompt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RateUs : MonoBehaviour {
    public Image Img;
    public string iOsRate = string.Empty;
    public string AndroidRate = string.Empty;
    public GameObject CloseBtn;
    public GameObject Panel;
    public Sprite[] Sprites;
    public Animator Anim;

    public float ShowCloseBtnTime = 2;

    /// <summary>
    /// On non-mobile platforms this does nothing. The i argument must be a valid index into the
    /// prefab's Sprites array.
    /// </summary>
    public static void Show(int i) {
        if(!Application.isMobilePlatform)
            return;
        GameObject go = Resources.Load<GameObject>("RateUs");
        go=Instantiate(go);
        DontDestroyOnLoad(go);
        RateUs rate=go.GetComponent<RateUs>();
        rate.Img.sprite=rate.Sprites[i];
        rate.Img.SetNativeSize();
        }
    void Start() {
        Panel.SetActive(false);
        // The panel and its animation stay off until SetActive runs, so a prompt created during a
        // race waits hidden until scene 1 loads.
        Anim.enabled=false;
        if(SceneManager.GetActiveScene().buildIndex==1)
            StartCoroutine(SetActive());
        }
    IEnumerator SetActive() {
        // A real-time wait still ends when Time.timeScale is 0; the extra frame follows it.
        yield return new WaitForSecondsRealtime(1);
        yield return null;
        Panel.SetActive(true);
        Anim.enabled=true;
        }
    public void Rate() {
        // Any platform other than Android opens the iOS link.
        if(Application.platform==RuntimePlatform.Android) {
            Application.OpenURL(AndroidRate);
            }
        else {
            Application.OpenURL(iOsRate);
            }
        Close();
        }

    public void Close() {
        Destroy(gameObject);
        }

    void OnLevelWasLoaded(int level) {
        if(level == 1) {
            StartCoroutine(SetActive());
            }
        }
    }

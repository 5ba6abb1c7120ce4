/*
 * Runs the replay screen, with play and pause, a timeline slider and a record toggle. Start
 * subscribes to the recorder's playback-stop event, which OnDestroy removes, and waits for the
 * game to be paused before it switches the screen to paused. Play resumes time and recorder
 * playback, then starts a fade that hides the screen after a few idle seconds. Pause freezes time
 * and mutes audio. While the replay plays, Update copies the recorder's progress into the slider;
 * while it is paused, moving the slider seeks the recording.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIReplay : MonoBehaviour
{
    internal static UIReplay Instance;
    public GameObject Panel;
    public GameObject PlayBtn;
    public GameObject PauseBtn;
    public RecButton RecBtn;
    public Slider Video;
    private bool Recording;

    void OnDestroy()
    {
        Instance = null;
        RaceRecorder.OnPlayStop -= PlayStop;
        if (MouseCursor.Instance)
            MouseCursor.Instance.HideOnIdile = false;
    }

    private void Start()
    {
        Instance = this;
        RaceRecorder.OnPlayStop += PlayStop;
        StartCoroutine(SetPause());
    }

    private IEnumerator SetPause()
    {
        if (MouseCursor.Instance)
        {
            MouseCursor.Instance.isOn = true;
            MouseCursor.Instance.HideOnIdile = true;
        }
        // This loop waits until other code moves timeScale off 1, and only then applies the paused
        // state.
        while (Time.timeScale == 1)
            yield return null;
        Pause();
    }

    void PlayStop()
    {
        DroneCamera.Instance.Orbit(5);
    }

    public void Play()
    {
        // Stops SetPause and any earlier fade before the new fade starts.
        StopAllCoroutines();
        PauseBtn.SetActive(true);
        PlayBtn.SetActive(false);
        RaceEnvironment.isStart = true;
        GameGUI.Pause = false;
        Time.timeScale = 1;
        AudioListener.volume = 0.5f;
        RaceRecorder.Instance.PlayRec();
        StartCoroutine(HideShow());
    }

    IEnumerator HideShow()
    {
        float Dt = 3;
        CanvasGroup cg = this.GetComponent<CanvasGroup>();
        float t = 0f;
        while (true)
        {
            t += Time.deltaTime;
            if (t > Dt)
            {
                // After 3 idle seconds, alpha falls from 1 to 0 over the next second; at t = 3.5
                // it is 0.5, and past 4 Lerp clamps it to 0. Any mouse press shows the screen
                // again and restarts the count.
                cg.alpha = Mathf.Lerp(1f, 0f, t - Dt);
            }
            if (Input.GetMouseButton(0))
            {
                cg.alpha = 1;
                t = 0f;
            }
            yield return null;
        }
    }

    public void Pause()
    {
        PauseBtn.SetActive(false);
        PlayBtn.SetActive(true);
        GameGUI.Pause = true;
        Time.timeScale = 0;
        AudioListener.volume = 0f;
        // Pausing during a recording ends the recording and shows the panel again.
        if (Recording)
        {
            Recording = !Recording;
            Panel.SetActive(!Recording);
            RecBtn.StopRec();
        }
        this.GetComponent<CanvasGroup>().alpha = 1;
        StopAllCoroutines();
    }

    public void Exit()
    {
        GameGUI.Instance.ButtonToMainMenu();
    }

    public void Record()
    {
        // The panel is hidden while recording, and recording always runs with playback going.
        Recording = !Recording;
        Panel.SetActive(!Recording);
        if (Recording)
        {
            Play();
        }
        else
        {
            Pause();
        }
    }

    public void VideoPos()
    {
        // Seeking works only while paused, because while playing Update overwrites the slider
        // every frame.
        if (Time.timeScale > 0)
            return;
        // Maps the slider's 0–1 value to an entry index; 0.5 of 200 entries gives 100. The clamp
        // to 1..198 keeps the first and last entries out of reach.
        int t = (int)(RaceRecorder.Instance.PlayList.Count * Video.value);
        t = Mathf.Clamp(t, 1, RaceRecorder.Instance.PlayList.Count - 2);
        RaceRecorder.Instance.VideoPos(t);
        DroneCamera.Instance.ResetPosition();
    }

    private void Update()
    {
        if (Time.timeScale > 0)
            Video.value = RaceRecorder.Instance.VideoProgress();
    }
}

/*
 * A countdown to an end time made from Hours, Minutes and Seconds in Start. Each frame it shows
 * the time left, either in one text or in separate hour, minute and second texts. When the time
 * runs out, Done stops it, invokes EndCount, shows zeros, leaves every blink object on and can
 * destroy the object. A coroutine toggles the blink objects every half second of unscaled time.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class UI_Timer : MonoBehaviour
{
    public string TimerName;

    public Text TimeString;
    public GameObject Art;

    public int Hours;
    public int Minutes;
    public int Seconds;

    /// <summary>
    /// When false, only hours and minutes are shown, and ShowTime rounds leftover seconds up to the
    /// next minute.
    /// </summary>
    public bool sec = true;

    public bool DelOnEnd;

    public Text TimeH;
    public Text TimeM;
    public Text TimeS;

    public GameObject[] blink;
    public string ZeroTime;
    public UnityEvent EndCount;
    
    /// <summary>
    /// When set, Start does nothing, so _endTime keeps whatever value it was given, for example
    /// through EndTime.
    /// </summary>
    [HideInInspector]
    public bool noStart;

    DateTime _endTime;
    TimeSpan _time;

    public int TotalMinutes
    {
        get
        {
            return (int)_time.TotalMinutes;
        }
    }

    /// <summary>
    /// The ticks of a local DateTime, because Update compares it with DateTime.Now.
    /// </summary>
    public long EndTime
    {
        get
        {
            return _endTime.Ticks;
        }
        set
        {
            _endTime = new DateTime(value);
        }
    }
    public bool Stop;

    private void Start()
    {
        if (noStart)
        {
            return;
        }

        // The default zero text matches the chosen format.
        if (ZeroTime == string.Empty)
        {
            ZeroTime = sec?
                    "00:00:00":
                    "00:00";            
        }

        if (TimeString)
        {
            TimeString.text = ZeroTime;
        }
        _endTime = DateTime.Now;
        _endTime = _endTime.AddHours(Hours);
        _endTime = _endTime.AddMinutes(Minutes);
        _endTime = _endTime.AddSeconds(Seconds);
        // Computed here so the first ShowTime already has a value before any Update runs.
        _time = _endTime - DateTime.Now;

        ShowTime();

        StopAllCoroutines();
        if (blink.Length > 0)
        {
            StartCoroutine(blinkTimer());
        }
    }

    IEnumerator blinkTimer()
    {
        while (true)
        {
            float t = 0;
            while (t < 0.5f)
            {
                t += Time.unscaledDeltaTime;
                yield return null;
            }
            foreach (var bl in blink)
            {
                // Once Stop is true, every blink object is switched on and stays on.
                bl.SetActive(!bl.activeSelf || Stop);
            }
        
        }
        
    }

    void Update () {

        if (Stop)
        {
            return;
        }
        // Measured against the wall clock, so time counts down while the game is paused or
        // time-scaled.
        _time = _endTime - DateTime.Now;
        ShowTime();
        if(_time.TotalSeconds <= 0)
        {
            Done();
        }
	}

    private void ShowTime()
    {
        int h = _time.Hours;
        int m = _time.Minutes;
        int s = _time.Seconds;

        // Rounds up. With 1:29:30 left it shows 01:30. With 0:59:10 left, m is 59, so it rolls
        // over to 01:00.
        if (!sec && _time.Seconds != 0)
        {
            if (m == 59)
            {
                h++;
                m = 0;
            }
            else
            {
                m++;
            }
        }

        if (TimeString)
        {
                if (sec)
                {
                    TimeString.text =
                        h.ToString("00") + ":" +
                        m.ToString("00") + ":" +
                        s.ToString("00");
                }
                else
                {
                    TimeString.text =
                        h.ToString("00") + ":" +
                        m.ToString("00");
                }

            // Hours holds only the 0 to 23 part, so whole days are added in front. With 26 hours
            // left it shows "1 d 02:00:00".
            if(_time.Days > 0) TimeString.text = (_time.Days.ToString() + " d ") + TimeString.text;

        }
        else
        {
            if (TimeH)
            {
                TimeH.text = h.ToString("00");
            }
            if (TimeM)
            {
                TimeM.text = m.ToString("00");
            }
            if (TimeS)
            {
                TimeS.text = s.ToString("00");
            }
        }
    }

    public void ReStart(int hh, int mm, int ss)
    {
        // Normalises the total. For ReStart(0, 90, 75), ss becomes 5475, mm 91, ss 15, hh 1 and mm
        // 31, which gives 1:31:15.
        ss += mm * 60 + hh * 3600;
        mm = ss / 60;
        ss -= mm * 60;
        hh = mm / 60;
        mm -= hh * 60;
        Hours = hh;
        Minutes = mm;
        Seconds = ss;
        Stop = false;
        Start();
    }

    private void Done()
    {
        Stop = true;
        // GetPersistentEventCount counts only listeners set in the Inspector. If only runtime
        // AddListener listeners exist, EndCount is not invoked.
        if(EndCount.GetPersistentEventCount() > 0)
        {
            EndCount.Invoke();
        }
        if (TimeString)
        {
            TimeString.text = ZeroTime;
        }
        else
        {
            if (TimeH)
            {
                TimeH.text = "00";
            }
            if (TimeM)
            {
                TimeM.text = "00";
            }
            if (TimeS)
            {
                TimeS.text = "00";
            }
        }
        if (blink.Length > 0)
        {
            StopAllCoroutines();
            foreach (var bl in blink)
            {
                bl.SetActive(true);
            }
        }
        if (DelOnEnd)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Recomputes the end time from the current Hours, Minutes and Seconds.
    /// </summary>
    internal void ReStart()
    {        
        Start();
    }

    /// <summary>
    /// Coroutines stop when the object is disabled, so blinking is restarted here.
    /// </summary>
    public void OnEnable()
    {
        StopAllCoroutines();
        if (blink.Length > 0)
        {
            StartCoroutine(blinkTimer());
        }
    }
}

/*
 * Shows the player's money on a Text. Show counts from one value to another over one real second
 * in a coroutine, then hands back to OnEnable, which writes GameManager's actual Player_Money.
 * Blink hides and shows the text in tenth-of-a-second steps. The field count marks a running
 * count, so a re-enable doesn't overwrite it. OnDisable resets that state, because Unity stops the
 * coroutines when the component is disabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The balance display: counts to a new balance and blinks when money is short.
/// </summary>
public class BalanceAdd : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance to awake. OnDestroy clears it only while it still points here.
    /// </summary>
    public static BalanceAdd Instance;

    public Text Balance;
    /// <summary>
    /// Measured in real (unscaled) seconds.
    /// </summary>
    const float CountTime = 1f;

    Coroutine count;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnEnable()
    {
        // Left to the count while one runs.
        if (GameManager.Instance && Balance && count == null)
        {
            Balance.text = GameManager.Instance.Player_Money.ToString();
        }
    }

    void OnDisable()
    {
        // Disabling stops every coroutine, so the count can never finish. Without this reset,
        // OnEnable would never refresh the text again, and a blink cut off mid-step could leave
        // the text hidden.
        count = null;
        Balance.enabled = true;
    }

    public void Show(int from, int to)
    {
        // Starting a coroutine on an inactive object fails, so the call is dropped, and the next
        // OnEnable shows the real balance.
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (count != null)
        {
            StopCoroutine(count);
        }
        count = StartCoroutine(Count(from, to));
    }

    IEnumerator Count(int from, int to)
    {
        for (float t = 0; t < CountTime; t += Time.unscaledDeltaTime)
        {
            // For example, from 0 to 20000 at t = 0.25, this shows 5000. The loop ends before t
            // reaches 1, so the final figure comes from OnEnable below.
            Balance.text = ((int)Mathf.Lerp(from, to, t / CountTime)).ToString();
            yield return null;
        }
        count = null;
        // This writes Player_Money, which can differ from to.
        OnEnable();
    }

    public void Blink(float seconds)
    {
        if (isActiveAndEnabled)
        {
            StartCoroutine(Flash(seconds));
        }
    }

    IEnumerator Flash(float seconds)
    {
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
        {
            // With t * 10, each step lasts a tenth of a second. Odd steps are shown, so the text
            // starts hidden (0–0.1 s), becomes visible (0.1–0.2 s), and is left visible at the
            // end.
            Balance.enabled = (int)(t * 10f) % 2 == 1;
            yield return null;
        }
        Balance.enabled = true;
    }
}

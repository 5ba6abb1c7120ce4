/*
 * Marks a practice level. Instance stays non-null while a marker lives, and it is cleared only by
 * the instance it points to.
 */
using UnityEngine;

/// <summary>
/// Marks a practice level.
/// </summary>
public class Challenge_Level : MonoBehaviour
{
    public static Challenge_Level Instance;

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
}

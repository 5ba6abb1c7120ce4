using UnityEngine;

/// <summary>
/// Scores the race while enabled: points for every second the car slides, times the car's
/// multiplier. Credits are half the score.
/// </summary>
public class Drift_Score : MonoBehaviour
{
    public static Drift_Score Instance;

    public float PointsPerSecond = 100;

    // Fraction of a point carried over, so short frames add up.
    private float points;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Update()
    {
        if (!RaceEnvironment.isStart || RaceEnvironment.isFinish || !CarManager.Instance || !CarManager.Instance.Smoke())
            return;
        points += PointsPerSecond * Time.deltaTime * CarManager.Instance.Score_Multiplier;
        int p = (int)points;
        points -= p;
        RaceEnvironment.RaceScore += p;
        RaceEnvironment.RaceCredits = RaceEnvironment.RaceScore / 2;
    }
}

/// <summary>
/// Holds the current race's state in static fields that are shared across the game. Init copies the
/// challenge's targets, secret car and wheel ids, credits, laps and hit penalty from a
/// ChallengeSetup, and marks a race as running. A missing setup leaves every field untouched. Reset
/// puts these fields back to their defaults. It leaves Setup, the scene names, the load flags and
/// OpenOnline as they were.
/// </summary>
public static class RaceEnvironment
{
	public static int Challenge_ID;
	public static int Score;
	public static int TimeSeconds;
	public static int Credits;
	public static int Laps;

	public static int RaceScore;
	public static int RaceCredits;
	public static bool isRace = false;
	public static bool isStart;
	public static bool isFinish;
	public static bool isWin;
	public static bool isLoaded;
	public static bool isLoading;

	public static int SecretCarId = -1;
    public static int SecretWheelId = -1;

	public static string SceneName = string.Empty;
	public static string AddSceneName = string.Empty;
	public static ChallengeSetup Setup;
	public static float HitPenalty = 100;

	public static void Init(ChallengeSetup setup)
	{
		if (setup)
		{
			Setup = setup;
			isRace = true;
			Challenge_ID = setup.Challenge_ID;
			Score = setup.Challenge.Score;
			TimeSeconds = setup.Challenge.TimeSeconds;
			SecretCarId = setup.Challenge.SecretCarId;
            SecretWheelId = setup.Challenge.SecretWheelId;
            Credits = setup.Challenge.Credits;
			Laps = setup.Challenge.Laps;
            HitPenalty = setup.Race.HitPenalty;
        }
	}

	public static void Reset()
	{
		Challenge_ID = -1;
		Score = 0;
		TimeSeconds = 0;
		Credits = 0;
		SecretCarId = -1;
        SecretWheelId = -1;
        isRace = false;
		isStart = false;
		isFinish = false;
		isWin = false;
		Laps = 0;
		RaceScore = 0;
		RaceCredits = 0;
		HitPenalty = 100;
    }
    internal static bool OpenOnline;
}

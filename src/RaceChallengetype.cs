/// <summary>
/// Three values, Easy, Normal and Hard, with the underlying ints 0, 1 and 2.
/// </summary>
public enum RaceChallengetype { Easy, Normal, Hard }

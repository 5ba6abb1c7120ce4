/// <summary>
/// A car's body style. As a challenge filter, None lets every type pass.
/// </summary>
public enum CarType { None, Coupe, Sedan, Hatchback, Muscle }

/// <summary>
/// PC quality. 0 (nothing saved) is none of these, so SetPCSetting takes its default branch.
/// </summary>
public enum PCQSettings { Hi = 1, Medium = 2, Low = 3 }

/// <summary>
/// A car's region. As a challenge filter, None lets every origin pass.
/// </summary>
public enum CarOrigin { None, Europe, America, Japan }

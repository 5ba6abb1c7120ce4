/// <summary>
/// A callback type that takes one float volume and returns nothing.
/// </summary>
public delegate void SetMusic(float volume);

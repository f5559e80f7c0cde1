/// <summary>
/// Mode a Menu component is set to; the menu scene uses Play.
/// </summary>
public enum MenuMode { Play, Restart }

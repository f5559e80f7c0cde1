/// <summary>
/// Two-state flags: a sync done or running, a screenshot absent or ready.
/// </summary>
public enum SyncStatus { Completed, Syncing }

public enum ScreenshotStatus { None, Ready }

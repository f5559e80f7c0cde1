// Stand-in of the phone's ads, notifications and native dialog plug-ins: what they were asked is kept
// in plain lists and printed as a device would show it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_AdManager
{
	public static UM_AdManager instance { get; internal set; } = new UM_AdManager();
	public bool initialized;
	public readonly List<int> banners = new List<int>();
	public readonly List<int> hidden = new List<int>();

	public void Init() { initialized = true; }

	public int CreateAdBanner(TextAnchor anchor)
	{
		banners.Add(banners.Count + 1);
		Host.Print("Banner " + banners.Count + " shown at " + anchor);
		return banners.Count;
	}

	public void HideAd(int id)
	{
		hidden.Add(id);
		Host.Print("Banner " + id + " hidden");
	}
}

public class UM_PushRegistrationResult
{
	public readonly bool IsSucceeded;
	public readonly string deviceId;
	public UM_PushRegistrationResult(bool succeeded, string deviceId) { IsSucceeded = succeeded; this.deviceId = deviceId; }
}

public class UM_NotificationController
{
	public static UM_NotificationController instance { get; internal set; } = new UM_NotificationController();
	public event Action<UM_PushRegistrationResult> OnPushIdLoaded;
	/// <summary>The local notifications waiting: title, message and seconds from now.</summary>
	public readonly List<Tuple<string, string, int>> scheduled = new List<Tuple<string, string, int>>();

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		scheduled.Add(Tuple.Create(title, message, seconds));
		Host.Print("Notification in " + seconds + " s: " + title + " " + message);
		return scheduled.Count;
	}

	public void CancelAllLocalNotifications() { scheduled.Clear(); }

	/// <summary>Answers with this device's push id.</summary>
	public void RetrieveDevicePushId()
	{
		if (OnPushIdLoaded != null) OnPushIdLoaded(new UM_PushRegistrationResult(true, "push-" + SystemInfo.deviceUniqueIdentifier));
	}
}

public enum MNDialogResult { YES, NO }

/// <summary>The open dialog is printed; the host or a test answers it.</summary>
public class MobileNativeDialog
{
	public static MobileNativeDialog open;
	public event Action<MNDialogResult> OnComplete;
	public readonly string title, message;

	public MobileNativeDialog(string title, string message)
	{
		this.title = title;
		this.message = message;
		open = this;
		Host.Print("Dialog: " + title + ": " + message + " (yes/no)");
	}

	public void Answer(MNDialogResult result)
	{
		if (open == this) open = null;
		if (OnComplete != null) OnComplete(result);
	}
}

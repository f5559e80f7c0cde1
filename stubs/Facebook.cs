// Stand-in of the Facebook sign-in and posting plug-in. Login and Logout raise the plug-in's events,
// DetectSSOLoginStatus reports whether this run has logged in, and posted stories are kept. The
// signed-in player is a plain local player whose id is derived from the device id; it is there
// after Login and gone after Logout.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookUserInfo
{
	public string id, firstName, name, email, profilePicture;
}

public static class FacebookSNSAgent
{
	public static event Action<bool, int, int, string> OnSSOLoginStatusArrived;
	public static event Action OnUserLoggedIn;
	public static event Action OnUserLoggedOut;

	internal static void LoginStatus(bool loggedIn) { if (OnSSOLoginStatusArrived != null) OnSSOLoginStatusArrived(loggedIn, 0, 0, string.Empty); }
	internal static void LoggedIn() { if (OnUserLoggedIn != null) OnUserLoggedIn(); }
	internal static void LoggedOut() { if (OnUserLoggedOut != null) OnUserLoggedOut(); }
}

public class FacebookSNS
{
	static FacebookSNS instance;
	public bool loggedIn;
	public FacebookUserInfo userInfo;
	/// <summary>Each story posted: recipient, name, caption, description, link, picture, actions.</summary>
	public readonly List<string[]> stories = new List<string[]>();

	public static FacebookSNS Instance() { return instance ?? (instance = new FacebookSNS()); }
	internal static void Reset() { instance = null; }

	public void Login()
	{
		loggedIn = true;
		string id = "F" + SystemInfo.deviceUniqueIdentifier.Substring(0, 10);
		userInfo = new FacebookUserInfo { id = id, firstName = "Player", name = "Local Player", email = id + "@localhost", profilePicture = "picture/" + id };
		Host.Print("Facebook: logged in");
		FacebookSNSAgent.LoggedIn();
	}

	public void Logout()
	{
		loggedIn = false;
		userInfo = null;
		Host.Print("Facebook: logged out");
		FacebookSNSAgent.LoggedOut();
	}

	public void DetectSSOLoginStatus() { FacebookSNSAgent.LoginStatus(loggedIn); }

	public void PostStoryWithFeedDialog(string to, string name, string caption, string description, string link, string picture, string actions)
	{
		stories.Add(new[] { to, name, caption, description, link, picture, actions });
		Host.Print("Facebook: feed dialog for " + link + " with picture " + picture);
	}
}

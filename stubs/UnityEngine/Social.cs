// Stand-in of the game engine's (UnityEngine) phone game service sign-in: it signs the local player
// in and records what was reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
		/// <summary>The achievement ids reported, each with its progress.</summary>
		public static readonly List<KeyValuePair<string, double>> reported = new List<KeyValuePair<string, double>>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok) reported.Add(new KeyValuePair<string, double>(achievementID, progress));
			callback(ok);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated { get; private set; }
		public string id { get { return authenticated ? "G" + SystemInfo.deviceUniqueIdentifier.Substring(0, 10) : "0"; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Host.Print("Signed in to the game service");
			callback(true);
		}
	}
}

// Stand-in of the Chartboost ads plug-in: an ad shows only for a location cached before, once.
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }

		public static readonly CBLocation Default = new CBLocation("Default");
		public static readonly CBLocation GameOver = new CBLocation("Game Over");
		public static readonly CBLocation GameScreen = new CBLocation("Game Screen");
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
	}

	public static class Chartboost
	{
		static readonly HashSet<string> cached = new HashSet<string>();
		/// <summary>The ads shown, as "interstitial Default" or "more apps Home Screen".</summary>
		public static readonly List<string> shown = new List<string>();

		public static void cacheInterstitial(CBLocation location) { cached.Add("interstitial " + location); }
		public static bool hasInterstitial(CBLocation location) { return cached.Contains("interstitial " + location); }
		public static void showInterstitial(CBLocation location) { Show("interstitial " + location); }
		public static void cacheMoreApps(CBLocation location) { cached.Add("more apps " + location); }
		public static bool hasMoreApps(CBLocation location) { return cached.Contains("more apps " + location); }
		public static void showMoreApps(CBLocation location) { Show("more apps " + location); }

		static void Show(string ad)
		{
			if (!cached.Remove(ad)) return;
			shown.Add(ad);
			// Nothing is put on screen here: the ad is only added to shown and printed, while the
			// real Chartboost plug-in displays the ad over the game.
			Host.Print("Ad shown: " + ad);
		}

		internal static void Reset() { cached.Clear(); shown.Clear(); }
	}
}

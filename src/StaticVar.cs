using UnityEngine;

public class StaticVar {

	public static string skin = "skin1";
	public static string Skins = string.Empty;
	public static bool isMenuSocialCollapse;
	// The store this build is published on: "google" or "amazon".
	public static string store = "google";
	public static int removeAds;
	// Seconds until the lives are full again.
	public static float localTimer;
	public static AssemblingNumber lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
	public static int tutorial;
	public static bool isAutoLoginGameCenter = true;
	public static bool isLoggedOut;
	public static string ssTitle = string.Empty, ssCaption = string.Empty, ssDescription = string.Empty;
}

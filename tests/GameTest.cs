/*
 * Shared base and helpers for the game's xUnit tests. The constructor resets the host and the
 * scripts' statics. The helpers load scenes, step frames, define and inspect cloud function calls,
 * and convert numbers to and from their encrypted saved form. All this state is static, so the
 * assembly attribute below turns off parallel runs, which keeps one test's frames, preferences and
 * calls apart from another's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine, empty PlayerPrefs and the statics' first values, and joins
// the scripts through the start's own scenes.
public abstract class GameTest
{
	protected GameTest()
	{
		Host.Reset();
		Scenes.Register();
		StaticVar.skin = "skin1";
		StaticVar.Skins = string.Empty;
		StaticVar.isMenuSocialCollapse = false;
		StaticVar.store = "google";
		StaticVar.removeAds = 0;
		StaticVar.localTimer = 0;
		StaticVar.lastOpenedLevel = new AssemblingNumber("LastOpenedLevel");
		StaticVar.isAutoLoginGameCenter = true;
	}

	protected static string DeviceId { get { return SystemInfo.deviceUniqueIdentifier; } }
	protected static Synchronizer Sync { get { return Synchronizer.Instance; } }

	protected static void Menu() { Host.Load("menu"); Host.Step(2); }
	protected static void Map() { Menu(); Host.Load("map"); Host.Step(2); }
	protected static void Run(Action action) { Host.Run(action); }
	/// <summary>
	/// Frames are counted at 60 per second and the count is rounded, so 0.5 seconds steps 30
	/// frames.
	/// </summary>
	protected static void Seconds(float s) { Host.Step((int)Math.Round(s * 60)); }
	protected static T Get<T>(string name) { return Scenes.Find(name).GetComponent<T>(); }

	protected static void Define(string function, Func<IDictionary<string, object>, object> answer) { ParseCloud.functions[function] = answer; }
	/// <summary>
	/// Returns the parameters of the most recent call to that function, and throws if it was never
	/// called.
	/// </summary>
	protected static IDictionary<string, object> Sent(string function) { return ParseCloud.calls.Last(c => c.Key == function).Value; }
	/// <summary>
	/// Looks for a tryingEditData analytics event whose function entry matches, not for a call of
	/// the function itself.
	/// </summary>
	protected static bool Tracked(string function) { return ParseAnalytics.events.Any(e => e.Key == "tryingEditData" && e.Value["function"] == function); }
	protected static string H(string text) { return Encryption.SHA256(text); }

	/// <summary>
	/// Gives the encrypted, key-prefixed text the game stores for this key and value.
	/// </summary>
	protected static string Enc(string key, int value)
	{
		AssemblingNumber n = new AssemblingNumber(key);
		n.Value = value;
		return n.encValue;
	}

	protected static int Num(string key)
	{
		AssemblingNumber n = new AssemblingNumber(key);
		n.encValue = PlayerPrefs.GetString(key);
		return n.Value;
	}

	protected static ParseObject Answer(string objectId, params object[] keysAndValues)
	{
		ParseObject o = new ParseObject("Answer") { ObjectId = objectId };
		for (int i = 0; i < keysAndValues.Length; i += 2) o[(string)keysAndValues[i]] = keysAndValues[i + 1];
		return o;
	}
}

// A component for the sequence player to work on.
public class Probe : MonoBehaviour
{
	public float field;
	public Color Prop { get; set; }
	public readonly List<object> calls = new List<object>();
	public void Ping() { calls.Add("ping"); }
	public void Ping(int n) { calls.Add(n); }
	public void Ping(MenuMode mode) { calls.Add(mode); }
}

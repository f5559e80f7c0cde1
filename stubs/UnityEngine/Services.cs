// Stand-in of the game engine (UnityEngine): saved preferences, resources, logging, yield
// instructions, device information, textures and web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Values kept in memory; Save() also writes them to PlayerPrefs.json in the working folder, which the next run reads.</summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static readonly Dictionary<string, object> prefs = Read();

		static Dictionary<string, object> Read()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (File.Exists(FileName))
				foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FileName)))
					d[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
			return d;
		}

		public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
		public static void Save() { File.WriteAllText(FileName, JsonSerializer.Serialize(prefs)); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Finds resources in the Resources folder beside the built assembly.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in new[] { ".xml", ".txt" })
				if (File.Exists(file + ext)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
			if (File.Exists(file + ".prefab")) return new GameObject(Path.GetFileName(path), false);
			return null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForFixedUpdate { }
	public class WaitForEndOfFrame { }

	public static class SystemInfo
	{
		/// <summary>
		/// Here this is a lowercase hex SHA-1 hash of the machine name, so machines with the same
		/// name share it, unlike Unity, which takes the identifier from the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))); } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		/// <summary>
		/// A fixed text, unlike Unity, which reports the device's model.
		/// </summary>
		public static string deviceModel { get { return "Console host"; } }
	}

	public enum TextAnchor { LowerCenter }
	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		readonly Color[] pixels;
		public readonly int width, height;
		/// <summary>
		/// The format and mipmap arguments are ignored, unlike Unity, which stores the pixels in
		/// that format and can build mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		/// <summary>Copies the screen, which this engine never draws on, so the pixels read are black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < source.height && destY + y < height; y++)
				for (int x = 0; x < source.width && destX + x < width; x++)
					pixels[(destY + y) * width + destX + x] = new Color(0, 0, 0, 1);
		}
		/// <summary>
		/// Does nothing in this stub, while Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
	}

	/// <summary>A POST request sent with HttpClient; the standard http_proxy setting applies.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		volatile bool done;
		public readonly string url;
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return done; } }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
					foreach (DictionaryEntry h in headers)
						if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value))
							request.Content.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
					HttpResponseMessage response = await client.SendAsync(request);
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
				done = true;
			});
		}
	}

	public class WWWForm
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
	}
}

// Stand-in of the game engine (UnityEngine): the host side. It runs frames in game time (1/60 s a
// frame), builds the registered scenes for Application.LoadLevel, and takes input for the next frame.
// Work is done on one main thread: task continuations the scripts register wait for the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly MainThread main = new MainThread();
		static KeyCode? nextKey;
		static string nextClick;
		internal static KeyCode? keyUp;
		internal static string clicked;
		internal static string pendingLevel;

		public static int frame;
		public static bool quit;
		/// <summary>What the device showed or played (log lines, opened URLs, sounds), in order.</summary>
		public static readonly List<string> shown = new List<string>();

		public static void Print(string line)
		{
			shown.Add(line);
			Console.WriteLine(line);
		}

		public static void AddScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}
		internal static string SceneName(int index) { return sceneOrder[index]; }

		public static void Load(string scene) { Run(() => { pendingLevel = scene; LoadPending(); }); }
		public static void KeyUp(KeyCode key) { nextKey = key; }
		public static void Click(string label) { nextClick = label; }
		/// <summary>Runs an action as the engine runs scripts: on the main thread, between frames.</summary>
		public static void Run(Action action) { main.Run(action); }
		public static void Step(int frames = 1) { for (int i = 0; i < frames && !quit; i++) Run(Frame); }

		/// <summary>Destroys every object and clears the engine's and the services' state.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToArray()) g.Destroy();
			objects.Clear();
			routines.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			main.Drain(false);
			nextKey = keyUp = null;
			nextClick = clicked = pendingLevel = null;
			frame = 0;
			quit = false;
			shown.Clear();
			Application.loadedLevelName = string.Empty;
			Random.generator = new System.Random(0);
			PlayerPrefs.DeleteAll();
			Social.localUser = new SocialPlatforms.LocalUser();
			Social.reported.Clear();
			Parse.ParseCloud.Reset();
			FacebookSNS.Reset();
			ChartboostSDK.Chartboost.Reset();
			UM_AdManager.instance = new UM_AdManager();
			UM_NotificationController.instance = new UM_NotificationController();
			MobileNativeDialog.open = null;
		}

		/// <summary>Every object in the loaded scenes, active or not, in the order they were made.</summary>
		public static GameObject[] Live() { return objects.ToArray(); }

		static void Frame()
		{
			frame++;
			keyUp = nextKey; nextKey = null;
			clicked = nextClick; nextClick = null;
			main.Drain(true);
			foreach (MonoBehaviour b in Running()) if (!b.started) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in Running()) Send(b, "Update");
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { routines.Remove(c); continue; }
				if (c.frame == frame) continue;
				object wait = c.routine.Current;
				if (wait is WaitForSeconds && frame / 60.0 < c.resumeAt - 1e-6) continue;
				if (wait is WWW && !((WWW)wait).isDone) continue;
				routines.Remove(c);
				Advance(c);
			}
			foreach (MonoBehaviour b in Running()) Send(b, "LateUpdate");
			foreach (MonoBehaviour b in Running()) Send(b, "OnGUI");
			LoadPending();
			keyUp = null; clicked = null;
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(b => b.awoken && b.enabled && !b.destroyed).ToArray();
		}

		static void LoadPending()
		{
			if (pendingLevel == null) return;
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in Live().Where(g => g.transform.parent == null && !g.keep)) g.Destroy();
			Application.loadedLevelName = level;
			scenes[level]();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Print("Exception: " + e); return; }
			if (!more) return;
			c.frame = frame;
			WaitForSeconds w = c.routine.Current as WaitForSeconds;
			if (w != null) c.resumeAt = frame / 60.0 + w.seconds;
			routines.Add(c);
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed) Send(b, "OnEnable");
		}

		internal static void Activate(GameObject g, bool on)
		{
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (on && !b.awoken) Wake(b);
				else if (b.awoken && b.enabled) Send(b, on ? "OnEnable" : "OnDisable");
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.activeSelf) Activate(t.gameObject, on);
		}

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		/// <summary>Delivers a message by name, public or private, as the engine does.</summary>
		internal static void Send(MonoBehaviour b, string name, object arg = null)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(b.GetType(), name);
			MethodInfo m;
			if (!messages.TryGetValue(key, out m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				messages[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Print("Exception: " + e.InnerException); }
		}

		sealed class MainThread : TaskScheduler
		{
			readonly List<Task> queue = new List<Task>();

			protected override void QueueTask(Task task) { lock (queue) queue.Add(task); }
			protected override bool TryExecuteTaskInline(Task task, bool queued) { return !queued && TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

			public void Run(Action action)
			{
				Task task = new Task(action);
				task.RunSynchronously(this);
				if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
			}

			public void Drain(bool execute)
			{
				Task[] tasks;
				lock (queue) { tasks = queue.ToArray(); queue.Clear(); }
				if (execute) foreach (Task t in tasks) TryExecuteTask(t);
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Game time moves only with frames, 1/60 s each, so 60 frames are exactly one second; in
		/// Unity it follows real frame times.
		/// </summary>
		public static float time { get { return (float)(Host.frame / 60.0); } }
		/// <summary>
		/// A fixed 1/60 every frame, unlike Unity, where it is the real time the last frame took.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int targetFrameRate;
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		/// <summary>
		/// The index counts scenes in the order Host.AddScene first registered them, in place of
		/// Unity's build settings list.
		/// </summary>
		public static void LoadLevel(int index) { Host.pendingLevel = Host.SceneName(index); }
		/// <summary>
		/// Only prints and records the address, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("OpenURL " + url); }
		public static void Quit() { Host.quit = true; Host.Print("Quit"); }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		/// <summary>
		/// Only one key per frame, the last one given to KeyUp before that frame, unlike Unity,
		/// which tracks every key.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return Host.keyUp == key; }
	}

	public static class GUI
	{
		/// <summary>
		/// The rectangle is ignored: the button counts as pressed when its text equals the clicked
		/// label, whereas Unity checks the pointer against the rectangle.
		/// </summary>
		public static bool Button(Rect position, string text) { return Host.clicked == text; }
	}

	public class GUIContent
	{
		public string text, tooltip;
		public GUIContent() : this(string.Empty, string.Empty) { }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 320 by 480, where Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 320; } }
		public static int height { get { return 480; } }
	}
}

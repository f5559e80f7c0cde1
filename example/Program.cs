// The start: does the game engine's part and no more. It holds the game's two scenes as the engine's
// scene files would, runs frames in game time, and turns typed lines into the input the engine
// would deliver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Plugins.SmartLevelsMap.Scripts;
using InitScriptName;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Scene roots made since the last ActivateRoots. They stay inactive so that no script wakes
	/// before the scene has all its fields set.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	public static void Register()
	{
		// Registration order fixes the indexes that Application.LoadLevel(int) uses: menu is 0 and
		// map is 1.
		Host.AddScene("menu", Menu);
		Host.AddScene("map", Map);
	}

	// As a scene file is loaded: objects built inactive, fields set, then activated.
	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		// A root is turned off before anything is added, so AddComponent wakes no script. A child
		// needs no such call, because its inactive root already hides it.
		if (parent == null) { go.SetActive(false); roots.Add(go); }
		else go.transform.parent = parent.transform;
		// A child made inactive stays off when its root is activated, since activation only walks
		// into children whose own flag is on.
		if (!active) go.SetActive(false);
		return go;
	}

	static void ActivateRoots()
	{
		// Activating a root wakes its scripts (Awake, then OnEnable) and those of its active
		// children, root by root in the order they were made.
		foreach (GameObject go in roots) go.SetActive(true);
		// Cleared so the next scene's build starts from an empty list.
		roots.Clear();
	}

	static void Menu()
	{
		Make("Music").AddComponent<AudioSource>();
		Sounds();
		GameObject canvas = Make("Canvas");
		GameObject plus = Make("PlusButton", canvas, false);
		Make("SocialManager").AddComponent<SocialManager>().plusButton = plus;

		GameObject content = Make("ContentSocial", canvas, false);
		SequencePlayer player = content.AddComponent<SequencePlayer>();
		player.playAtStart = false;
		SequenceElement slide = new SequenceElement("slide in");
		slide.goTargets[0] = content;
		slide.componentTarget = "Transform";
		slide.reflTarget = "localPosition";
		slide.reflTargetType = ReflectionTargetType.Property;
		slide.tween = true;
		slide.tweenDuration = 0.5f;
		slide.startArgTarget = new Vector3(0, -100, 0);
		slide.argTarget = Vector3.zero;
		Sequence open = new Sequence("openSequence");
		open.elementArray = new[] { slide };
		player.sequenceArray = new[] { open };

		GameObject socialButton = Make("SocialButton", canvas);
		MenuSocialScript social = socialButton.AddComponent<MenuSocialScript>();
		social.iconSocial = socialButton.AddComponent<Image>();
		social.buttonSprites = new[] { new Sprite("social_closed"), new Sprite("social_open") };
		social.contentSocial = content;

		GameObject menu = Make("Menu");
		menuscript script = menu.AddComponent<menuscript>();
		script.logout = Make("Logout", canvas, false);
		script.facebookButton = Make("FacebookButton", canvas).AddComponent<Image>();
		script.confirmation = Make("Confirmation", canvas, false);
		menu.AddComponent<Menu>().menuMode = MenuMode.Play;
		ActivateRoots();
	}

	// Blank placeholders of the sound clips.
	static void Sounds()
	{
		SoundBase sound = Make("SoundBase").AddComponent<SoundBase>();
		sound.click = new AudioClip("click");
		sound.btnClicked00 = new AudioClip("btnClicked00");
		sound.btnClicked01 = new AudioClip("btnClicked01");
		sound.bounce_sound00 = new AudioClip("bounce_sound00");
	}

	static void Map()
	{
		Sounds();
		GameObject canvas = Make("Canvas");
		GameObject init = Make("InitScript");
		InitScript initScript = init.AddComponent<InitScript>();
		initScript.targets = new[] { Target.Score, Target.Score, Target.Collect, Target.Clear };
		initScript.adsScript = init.AddComponent<AdsScript>();
		initScript.loadingSS = Make("LoadingSS", canvas, false);
		// LoadingText sits under the inactive LoadingSS, so it is hidden until LoadingSS is turned
		// on.
		initScript.loadingText = Make("LoadingText", initScript.loadingSS).AddComponent<Text>();
		// The restore texts sit under the inactive RestorePanel and stay hidden until that panel
		// is activated.
		GameObject restoreInfo = Make("RestoreInfo", Make("RestorePanel", canvas, false));
		initScript.restoreGems = Make("RestoreGems", restoreInfo).AddComponent<Text>();
		initScript.restoreLevel = Make("RestoreLevel", restoreInfo).AddComponent<Text>();
		initScript.restoreLifes = Make("RestoreLifes", restoreInfo).AddComponent<Text>();
		Make("GemShop", canvas, false);

		GameObject panel = Make("SkinPanel", canvas);
		EquipmentScript equipment = panel.AddComponent<EquipmentScript>();
		initScript.equipmentScript = equipment;
		Spine.SkeletonData skeleton = new Spine.SkeletonData();
		// Three skins named 1 to 3, one for each slot built below.
		foreach (string skin in new[] { "1", "2", "3" }) skeleton.skins.Add(new Spine.Skin(skin));
		equipment.frizzy = Make("Character", panel).AddComponent<SkeletonAnimation>();
		equipment.frizzy.skeleton = new Spine.Skeleton(skeleton);
		equipment.SkinShop = Make("SkinShop", panel);
		equipment.Description = Make("Description", equipment.SkinShop).AddComponent<SpriteRenderer>();
		equipment.imgSkin = Make("ImgSkin", equipment.SkinShop).AddComponent<SpriteRenderer>();
		equipment.Desc2 = new Sprite("desc_skin2");
		equipment.Desc3 = new Sprite("desc_skin3");
		equipment.CheckList = Make("CheckList", panel);
		GameObject[] locks = new GameObject[3];
		Image[] images = new Image[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Make("Skin" + (i + 1), panel);
			// Slots at x = -100, 0 and 100.
			slot.transform.localPosition = new Vector3(-100 + 100 * i, 0, 0);
			images[i] = slot.AddComponent<Image>();
			images[i].sprite = new Sprite("skin" + (i + 1));
			// i > 0 leaves the lock of slot 1 off and the locks of slots 2 and 3 on, so only the
			// first skin shows no lock.
			locks[i] = Make("Lock" + (i + 1), slot, i > 0);
		}
		equipment.Skin1 = images[0]; equipment.Skin2 = images[1]; equipment.Skin3 = images[2];
		equipment.Lock1 = locks[0]; equipment.Lock2 = locks[1]; equipment.Lock3 = locks[2];

		Sprite[] targetSprites = { new Sprite("target_score"), new Sprite("target_collect"), new Sprite("target_clear") };
		for (int n = 1; n <= 3; n++)
		{
			GameObject level = Make("Level" + n);
			// Levels stand 2 units apart, at y = 2, 4 and 6.
			level.transform.localPosition = new Vector3(0, n * 2, 0);
			level.AddComponent<MapLevel>().Number = n;
			level.AddComponent<LevelTarget>().targetSprites = targetSprites;
		}
		ActivateRoots();
	}

	/// <summary>The named object, an active one first.</summary>
	public static GameObject Find(string name)
	{
		// OrderBy is stable, so among objects of the same name the active ones come first, each
		// group in creation order. The result is null when no live object has the name.
		return Host.Live().Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
	}
}

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		// Load builds the menu at once, so its Awake calls run here. The 60 frames after it are
		// one second of game time, and Start runs on the first of them.
		Host.Load("menu");
		Host.Step(60);
		string line;
		// quit is checked before each read, so a script that calls Application.Quit ends the loop
		// once the current command's frames stop.
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			// Blank lines advance no frames.
			if (line.Trim() == string.Empty) continue;
			try { Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("Error: " + (e.InnerException ?? e).Message); }
			// Every command is followed by one second (60 frames). A key or click set by the
			// command is seen in the first of these frames and cleared after it.
			Host.Step(60);
		}
	}

	static void Command(string[] w)
	{
		switch (w[0])
		{
			// Each word after the method name is one argument, so an argument cannot contain a
			// space.
			case "call": Call(w[1], w[2], w.Skip(3).ToArray()); break;
			// Enum.Parse takes either the name or the number: "key Escape" and "key 27" give the
			// same key.
			case "key": Host.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
			// The label's words are joined with single spaces, so "gui Buy  Gems" looks for "Buy
			// Gems".
			case "gui": Host.Click(string.Join(" ", w.Skip(1))); break;
			case "yes": Answer(MNDialogResult.YES); break;
			case "no": Answer(MNDialogResult.NO); break;
			case "load": Host.Load(w[1]); break;
			// Seconds times 60, truncated: "wait 0.5" gives 30 frames and "wait 0.01" gives 0. The
			// 60 frames that follow every command come on top of these.
			case "wait": Host.Step((int)(float.Parse(w[1], CultureInfo.InvariantCulture) * 60)); break;
			// Only roots are passed in; Show walks down to their children.
			case "show": foreach (GameObject g in Host.Live().Where(g => g.transform.parent == null)) Show(g, 0); break;
			default: Console.WriteLine("Commands: call <object> <method> [args], key <KeyCode>, gui <label>, yes, no, load <scene>, wait <seconds>, show"); break;
		}
	}

	// What a UI button does: calls that public method on the first component of the object that has it.
	static void Call(string objectName, string method, string[] args)
	{
		GameObject go = Scenes.Find(objectName);
		if (go == null) throw new ArgumentException("No object " + objectName);
		// Components are tried in the object's order, Transform first. The first public method
		// with that name and a fitting argument count wins, and later matches are never tried.
		foreach (Component c in go.GetComponents<Component>())
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] ps = m.GetParameters();
				// A method fits when it has at least as many parameters as words and every
				// parameter past the words is optional. For example, f(int a, bool b = true) given
				// "5" is called as (5, true).
				if (m.Name != method || ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
				object[] values = ps.Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray();
				// Run makes the call on the main thread between frames, as a button press would,
				// and rethrows any exception from it to Main.
				Host.Run(() => m.Invoke(c, values));
				return;
			}
		throw new ArgumentException(objectName + " has no method " + method);
	}

	static object Arg(string word, Type type)
	{
		// A GameObject parameter takes an object's name; an unknown name passes null.
		if (type == typeof(GameObject)) return Scenes.Find(word);
		// Other types go through Convert.ChangeType with the invariant culture, so "1.5" is read
		// with a dot. An enum parameter cannot be converted this way and throws.
		return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
	}

	static void Answer(MNDialogResult result)
	{
		if (MobileNativeDialog.open == null) Console.WriteLine("No dialog is open");
		else Host.Run(() => MobileNativeDialog.open.Answer(result));
	}

	// What the screen holds: each active object with its texts, sprites and colours.
	static void Show(GameObject g, int depth)
	{
		// An inactive object hides its whole subtree, so nothing under it prints.
		if (!g.activeInHierarchy) return;
		string line = new string(' ', depth * 2) + g.name;
		foreach (Text t in g.GetComponents<Text>()) line += " text \"" + t.text + "\" " + t.color;
		foreach (Image i in g.GetComponents<Image>()) line += " image " + (i.sprite == null ? "none" : i.sprite.name) + " " + i.color;
		foreach (SpriteRenderer s in g.GetComponents<SpriteRenderer>()) line += " sprite " + (s.sprite == null ? "none" : s.sprite.name);
		Console.WriteLine(line);
		// Children are found by scanning all live objects, so they print in creation order.
		foreach (GameObject child in Host.Live().Where(o => o.transform.parent == g.transform)) Show(child, depth + 1);
	}
}

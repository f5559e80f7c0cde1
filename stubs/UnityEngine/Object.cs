// Stand-in of the game engine (UnityEngine): objects, components, the scene hierarchy and messages.
// A plain stand-in that lets the scripts run; it renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && Dead(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o)
		{
			// Destroys at once, unlike Unity, which waits until after the current Update loop.
			if (o is GameObject) ((GameObject)o).Destroy();
			else if (o is Component && !Dead(o)) ((Component)o).gameObject.RemoveComponent((Component)o);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			Transform t = (o as GameObject ?? ((Component)o).gameObject).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.keep = true;
		}

		// The placeholder prefabs hold no components, so a copy is a new object of that name.
		public static Object Instantiate(Object original) { return new GameObject(original.name + "(Clone)"); }

		public static Object FindObjectOfType(Type type)
		{
			return Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;
		readonly Transform ownTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			if (inScene) Host.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Host.Activate(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c; return default(T); }
		public T[] GetComponents<T>() { return components.OfType<T>().Where(c => !((Component)(object)c).destroyed).ToArray(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }

		public static GameObject Find(string name) { return Host.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }

		public void SendMessage(string methodName, object value = null)
		{
			// A message that no script handles is dropped silently, whereas Unity by default logs
			// an error when a message has no receiver.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Host.Send(b, methodName, value);
		}

		internal void RemoveComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken)
			{
				if (b.enabled && activeInHierarchy) Host.Send(b, "OnDisable");
				Host.Send(b, "OnDestroy");
			}
			c.destroyed = true;
			components.Remove(c);
		}

		internal void Destroy()
		{
			if (destroyed) return;
			if (activeInHierarchy) Host.Activate(this, false);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Destroy();
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray()) Host.Send(b, "OnDestroy");
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			Host.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && b.awoken && gameObject.activeInHierarchy) Host.Send(b, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resumeAt;
		internal int frame;
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// localPosition is kept, so the world position shifts with the new parent; Unity
				// keeps the world position by default.
				bool was = gameObject.activeInHierarchy;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				if (was != gameObject.activeInHierarchy) Host.Activate(gameObject, !was);
			}
		}

		public Vector3 localPosition { get; set; }
		public Vector3 position
		{
			// Only adds positions: unlike Unity, the parents' rotation and scale are not applied.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		/// <summary>
		/// A plain stored value, not combined with the parent's rotation as it is in Unity.
		/// </summary>
		public Quaternion rotation { get; set; } = Quaternion.identity;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}

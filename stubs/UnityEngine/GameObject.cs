// Stand-in for the engine's GameObject and Transform (namespace UnityEngine): name, tag, layer,
// active state, components and a parent/children hierarchy with plain position state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;

		public string tag { get; set; }
		public int layer { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			Engine.objects.Add(this);
			transform = new Transform();
			Attach(transform);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.Refresh(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlags(this, state);
			Engine.Refresh(this);
		}

		static void SetFlags(GameObject g, bool state)
		{
			g.activeSelfFlag = state;
			foreach (Transform t in g.transform.children) SetFlags(t.gameObject, state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Refresh(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T) list.Add((T)c);
			return list.ToArray();
		}

		// Depth first over this object and its children, active objects only.
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if ((object)c != null) return c;
			foreach (Transform t in transform.children) {
				c = t.gameObject.GetComponentInChildren(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			list.AddRange(g.GetComponents<T>());
			foreach (Transform t in g.transform.children) Collect(t.gameObject, includeInactive, list);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SendMessage(string methodName, object value = null) { Engine.Send(this, methodName, value); }

		/// <summary>
		/// Any tag, defined or not, just gives null in this stub when nothing matches, unlike
		/// Unity, which throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in Engine.objects)
				if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}

		public static GameObject Find(string name) { return Engine.Find(name); }
	}

	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; }
		/// <summary>
		/// Held as a plain value here: unlike Unity, a child's rotation does not follow its
		/// parent's rotation.
		/// </summary>
		public Quaternion rotation { get; set; }

		public Transform()
		{
			localScale = Vector3.one;
			rotation = Quaternion.identity;
		}

		/// <summary>
		/// Only the parent's position is added here; unlike Unity, the parent's rotation and scale
		/// do not turn or scale the child's offset.
		/// </summary>
		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}

		// Keeps the world position, like the engine does.
		public Transform parent
		{
			get { return parentT; }
			set {
				Vector3 world = position;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = world;
				if (wasActive != gameObject.activeInHierarchy) Engine.Refresh(gameObject);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
	}
}

// Stand-in for the engine's base Object (namespace UnityEngine): the "destroyed equals null" rule,
// Destroy / DestroyImmediate, FindObjectsOfType and Instantiate (a deep copy of a hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed, destroyPending;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool da = Dead(a), db = Dead(b);
			return da || db ? da && db : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o == null ? Dead(this) : o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// Does nothing in this stub, whereas Unity marks the object to survive a scene load.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type).ToArray(); }
		public static Object FindObjectOfType(Type type)
		{
			List<Object> all = Engine.FindAll(type);
			return all.Count > 0 ? all[0] : null;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		// Copies the GameObject hierarchy of original (or of a component's GameObject), then each
		// component's fields; references into the original hierarchy are pointed at the copies.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if ((object)src == null && original is Component) src = ((Component)original).gameObject;
			if ((object)src == null) {
				Object asset = (Object)original.MemberwiseClone();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			if (place) {
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			Engine.Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name);
			g.tag = s.tag;
			g.layer = s.layer;
			g.activeSelfFlag = s.activeSelfFlag;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localScale = s.transform.localScale;
			g.transform.rotation = s.transform.rotation;
			if (parent != null) {
				g.transform.parentT = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in s.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in s.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabledFlag = ((Behaviour)from).enabledFlag;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			// Every instance field of the classes above MonoBehaviour, Behaviour or Component is
			// copied, private and non-serialized ones too, unlike Unity, which copies only
			// serialized fields; references to things that are not engine Objects stay shared here
			// instead of being deep-copied as Unity does for serializable classes.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null) {
				Object n;
				return map.TryGetValue(o, out n) ? n : o;
			}
			Array a = v as Array;
			if (a != null && a.Rank == 1 && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
				var c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Remap(a.GetValue(i), map), i);
				return c;
			}
			if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
				&& typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0])) {
				var c = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) c.Add(Remap(x, map));
				return c;
			}
			return v;
		}
	}
}

// Stand-in for the engine's player loop (namespace UnityEngine): the host-facing Engine class
// (frames, reset, object list), message dispatch by method name, the Awake/OnEnable/Start/Update/
// OnGUI/OnDisable/OnDestroy order, coroutines with their yield instructions, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public static class Engine
	{
		/// <summary>
		/// Every frame lasts exactly this long, so Time.time and Time.deltaTime move in fixed
		/// steps, unlike Unity, where deltaTime is the measured length of the last frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		class Invocation { public MonoBehaviour owner; public string method; public float due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		public static bool QuitRequested { get; internal set; }

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		public static GameObject Find(string name, bool activeOnly = true)
		{
			foreach (GameObject g in objects)
				if (g.name == name && (!activeOnly || g.activeInHierarchy)) return g;
			return null;
		}

		/// <summary>
		/// Each frame calls only Start, Update and OnGUI, and OnGUI once; Unity also calls
		/// FixedUpdate and LateUpdate and may call OnGUI several times in one frame.
		/// </summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.time = Time.frameCount * FrameTime;
			Time.deltaTime = FrameTime;
			List<MonoBehaviour> all = Behaviours();
			foreach (MonoBehaviour b in all)
				if (!b.started && Live(b)) {
					b.started = true;
					var routine = Call(b, "Start", null) as IEnumerator;
					if (routine != null) StartRoutine(b, routine, "Start");
				}
			foreach (MonoBehaviour b in all)
				if (b.started && Live(b)) Call(b, "Update", null);
			foreach (Coroutine co in routines.ToArray())
				if (Ready(co)) Step(co);
			routines.RemoveAll(co => co.done);
			foreach (Invocation inv in invokes.ToArray())
				if (inv.due <= Time.time + 1e-4f && invokes.Remove(inv) && inv.owner) {
					if (Method(inv.owner.GetType(), inv.method, false) == null)
						Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
					else Call(inv.owner, inv.method, null);
				}
			foreach (MonoBehaviour b in Behaviours())
				if (Live(b)) Call(b, "OnGUI", null);
			Input.EndFrame();
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		public static void Frames(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parentT == null) DestroyNow(g);
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear();
			pendingDestroy.Clear();
			routines.Clear();
			invokes.Clear();
			Input.Clear();
			GUI.pressed.Clear();
			Physics.HostPointerCollider = null;
			Time.frameCount = 0;
			Time.time = 0f;
			QuitRequested = false;
			PlayerPrefs.Unload();
			Random.Reseed();
		}

		public static void SendToAll(string message, object arg)
		{
			foreach (GameObject g in objects.ToArray()) Send(g, message, arg);
			if (message == "OnApplicationQuit") PlayerPrefs.Save();
		}

		// ---- messages ----

		static bool Live(MonoBehaviour b)
		{
			return b.awoken && !b.destroyed && b.enabledFlag && b.go.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		// The method of that name (public or private, inherited too) taking no or one argument;
		// the one matching hasArg is preferred.
		internal static MethodInfo Method(Type type, string name, bool hasArg)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found)) {
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				found = byName[name] = list.ToArray();
			}
			foreach (MethodInfo m in found)
				if (m.GetParameters().Length == (hasArg ? 1 : 0)) return m;
			return found.Length > 0 ? found[0] : null;
		}

		// Calls the method if there is one; an exception is printed and the loop goes on.
		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = Method(b.GetType(), name, arg != null);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				args = new object[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
			}
			try {
				return m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			} catch (ArgumentException e) {
				Report(e);
			}
			return null;
		}

		internal static void Report(Exception e)
		{
			// Only the first stack frame is printed, to the console rather than through Debug,
			// whereas Unity logs the exception with its whole stack trace.
			string where = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
			Console.WriteLine("ERROR: " + e.GetType().FullName + ": " + e.Message + where);
		}

		// Inactive objects receive no messages.
		internal static void Send(GameObject g, string name, object arg)
		{
			if (!g || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, name, arg);
		}

		// Brings Awake / OnEnable / OnDisable in line with the active and enabled state.
		internal static void Refresh(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Refresh(c);
			foreach (Transform t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Refresh(Component c)
		{
			var b = c as MonoBehaviour;
			if ((object)b == null || b.destroyed) return;
			if (b.go.activeInHierarchy && !b.awoken) {
				b.awoken = true;
				Call(b, "Awake", null);
			}
			bool on = !b.destroyed && b.enabledFlag && b.go.activeInHierarchy;
			if (on != b.onEnabled) {
				b.onEnabled = on;
				Call(b, on ? "OnEnable" : "OnDisable", null);
			}
			if (!b.go.activeInHierarchy) StopRoutines(b, null);
		}

		internal static List<Object> FindAll(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject g in objects) {
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) list.Add(g);
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		// ---- destroy ----

		internal static void DestroyLater(Object o)
		{
			if (!o || o.destroyPending) return;
			o.destroyPending = true;
			pendingDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			var g = o as GameObject;
			var c = o as Component;
			if ((object)g != null) {
				Disable(g);
				Kill(g);
				Transform p = g.transform.parentT;
				if ((object)p != null) p.children.Remove(g.transform);
			} else if ((object)c != null) {
				if (c is Transform) return;
				var b = c as MonoBehaviour;
				if ((object)b != null && b.onEnabled) {
					b.onEnabled = false;
					Call(b, "OnDisable", null);
				}
				KillComponent(c);
				c.go.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		static void Disable(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) {
				var b = c as MonoBehaviour;
				if ((object)b != null && b.onEnabled && !b.destroyed) {
					b.onEnabled = false;
					Call(b, "OnDisable", null);
				}
			}
			foreach (Transform t in g.transform.children.ToArray()) Disable(t.gameObject);
		}

		static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) KillComponent(c);
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			var b = c as MonoBehaviour;
			if ((object)b != null) {
				if (b.awoken) Call(b, "OnDestroy", null);
				StopRoutines(b, null);
				CancelInvokes(b, null);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		// Runs the routine up to its first yield at once.
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, method = method };
			co.stack.Push(routine);
			routines.Add(co);
			Step(co);
			return co;
		}

		static bool Ready(Coroutine co)
		{
			if (co.done || co.frame >= Time.frameCount) return false;
			if (co.wait is WaitForSeconds) return Time.time >= co.until - 1e-4f;
			if (co.wait is WWW) return ((WWW)co.wait).isDone;
			if (co.wait is Coroutine) return ((Coroutine)co.wait).done;
			// Any other yield, WaitForFixedUpdate included, resumes on the next frame, while Unity
			// resumes a WaitForFixedUpdate after the next physics step.
			return true;
		}

		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			co.wait = null;
			try {
				while (co.stack.Count > 0 && !co.done) {
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext()) {
						co.stack.Pop();
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator) {
						co.stack.Push((IEnumerator)y);
						continue;
					}
					if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
					co.wait = y;
					return;
				}
			} catch (Exception e) {
				Report(e);
			}
			co.done = true;
			// A routine waiting for this one goes on at once.
			foreach (Coroutine waiting in routines.ToArray())
				if (waiting.wait == co && !waiting.done) Step(waiting);
		}

		internal static void StopRoutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in routines)
				if (co.owner == (object)owner && (method == null || co.method == method)) co.done = true;
		}

		// ---- invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(i => i.owner == (object)owner && i.method == method);
		}
	}
}

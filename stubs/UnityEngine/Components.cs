// Stand-in for the engine's Component, Behaviour and MonoBehaviour (namespace UnityEngine), and for
// the built-in components and assets the scripts touch (camera, audio, animation, particles,
// renderer, material, textures, text assets, colliders), all as plain state.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Renderer renderer { get { return go.renderer; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		// OnEnable / OnDisable follow the change when the object is active.
		public bool enabled
		{
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (go != null) Engine.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var routine = Engine.Call(this, methodName, value) as IEnumerator;
			if (routine == null) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return Engine.StartRoutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopRoutines(this, null); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }

		// The enabled camera tagged MainCamera, else the first enabled one.
		public static Camera main
		{
			get {
				Camera first = null;
				foreach (Camera c in Engine.FindAll(typeof(Camera))) {
					if (!c.enabled) continue;
					if (c.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				// Unity returns null when no enabled camera carries the MainCamera tag, but this
				// stub falls back to the first enabled camera.
				return first;
			}
		}
		public static Camera mainCamera { get { return main; } }

		/// <summary>
		/// These three do no projection: the two point methods hand the point back unchanged, and
		/// the ray starts at the point and runs along Vector3.forward. In Unity they map through
		/// the camera's position and view.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, Vector3.forward); }
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }

		public AudioSource() { volume = 1f; }

		/// <summary>
		/// isPlaying stays true until Stop, while in Unity a clip that does not loop stops by
		/// itself at its end.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Animation : Behaviour
	{
		string playing;

		public bool isPlaying { get { return playing != null; } }
		public bool IsPlaying(string name) { return playing == name; }
		/// <summary>
		/// Play always answers true and the animation counts as playing until Stop, unlike Unity,
		/// which gives false for an unknown clip and ends a clip at its length.
		/// </summary>
		public bool Play(string animation) { playing = animation; return true; }
		public void CrossFade(string animation) { playing = animation; }
		public void Stop() { playing = null; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; }
		public Renderer() { enabled = true; }
		public Material material
		{
			get { if (mat == null) mat = new Material(); return mat; }
			set { mat = value; }
		}
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		internal int w = 8, h = 8;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }
	}

	public class TextAsset : Object
	{
		string body = "";
		public TextAsset() { }
		public TextAsset(string name, string text) { this.name = name; body = text; }
		public string text { get { return body; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; }
		public Collider() { enabled = true; }
	}

	public class BoxCollider : Collider { }
}

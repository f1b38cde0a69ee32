// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events): a host that can't be
// had here. It holds only the members the project calls; Engine plays Unity's player loop on a simulated
// clock, and the host program builds the scene and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Object {
		internal static readonly List<Object> live = new List<Object>();
		internal bool destroyed;
		public string name;

		// As in Unity, a destroyed object compares equal to null and tests false.
		public static bool operator ==(Object a, Object b) {
			if (!a && !b) {
				return true;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		/// <summary>
		/// Unity skips objects on inactive GameObjects; this stub returns the first attached
		/// component of type T, active or not.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object {
			return live.Find(o => o is T) as T;
		}

		// There is one scene here, so nothing is unloaded.
		public static void DontDestroyOnLoad(Object target) {
		}

		/// <summary>
		/// Position and rotation are ignored and the copy keeps its name, where Unity places it
		/// there and appends (Clone).
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return ((GameObject)original).Clone();
		}
	}

	public class GameObject : Object {
		readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			Attach(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.Find(c => c is T) as T;
		}

		// Awake runs once the object is active, so a host can set inspector fields first.
		public void SetActive(bool value) {
			activeSelf = value;
			if (value) {
				components.ForEach(Wake);
			}
		}

		void Attach(Component component) {
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			live.Add(component);
			if (activeSelf) {
				Wake(component);
			}
		}

		static void Wake(Component component) {
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && !behaviour.awoken) {
				behaviour.awoken = true;
				Engine.starting.Add(behaviour);
				behaviour.Call("Awake");
			}
		}

		internal GameObject Clone() {
			GameObject copy = new GameObject(name);
			foreach (Component component in components) {
				if (!(component is Transform)) {
					copy.Attach(component.Clone());
				}
			}
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.Clone().transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	public class Component : Object {
		internal bool awoken;
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Clone() {
			Component copy = (Component)MemberwiseClone();
			copy.awoken = false;
			return copy;
		}
	}

	public class Transform : Component {
		readonly List<Transform> children = new List<Transform>();
		Transform parent;
		public Vector3 localScale = Vector3.one;

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// Only direct children are matched by name here; Unity's Find also takes a path such as
		/// a/b.
		/// </summary>
		public Transform Find(string n) {
			return children.Find(child => child.gameObject.name == n);
		}

		/// <summary>
		/// A null parent throws here, where Unity makes the transform a root; worldPositionStays is
		/// ignored.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (parent != null) {
				parent.children.Remove(this);
			}
			parent = p;
			p.children.Add(this);
		}
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext()) {
				Engine.coroutines.Add((this, routine));
			}
		}

		internal void Call(string method) {
			MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null) {
				info.Invoke(this, null);
			}
		}
	}

	/// <summary>
	/// The player loop, run by the host: each frame advances the simulated clock, calls Start on new
	/// behaviours and resumes the coroutines whose wait is over.
	/// </summary>
	public static class Engine {
		internal static double time;
		internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

		/// <summary>
		/// Only Start and coroutines run; Unity also calls Update on each active behaviour every
		/// frame.
		/// </summary>
		public static void Frame(float deltaTime = 0.1f) {
			time += deltaTime;
			foreach (MonoBehaviour behaviour in starting.ToArray()) {
				if (behaviour.gameObject.activeSelf) {
					starting.Remove(behaviour);
					if (behaviour) {
						behaviour.Call("Start");
					}
				}
			}
			foreach ((MonoBehaviour owner, IEnumerator routine) c in coroutines.ToArray()) {
				CustomYieldInstruction wait = c.routine.Current as CustomYieldInstruction;
				// A yielded IEnumerator resumes the routine next frame here; Unity first runs it
				// to its end.
				if (wait == null || !wait.keepWaiting) {
					coroutines.Remove(c);
					if (c.owner) {
						c.owner.StartCoroutine(c.routine);
					}
				}
			}
		}

		public static void Run(float seconds) {
			for (int i = (int)Math.Round(seconds * 10); i > 0; i--) {
				Frame();
			}
		}

		// A fresh launch of the app: objects, prefs, network and the ad plugins' state start anew.
		public static void Reset() {
			Object.live.ForEach(o => o.destroyed = true);
			Object.live.Clear();
			starting.Clear();
			coroutines.Clear();
			PlayerPrefs.prefs.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
			UnityEngine.Advertisements.Advertisement.Reset();
			Vungle.Reset();
			ChartboostSDK.Chartboost.Reset();
		}
	}

	public abstract class CustomYieldInstruction {
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSeconds : CustomYieldInstruction {
		readonly double until;

		public WaitForSeconds(float seconds) {
			until = Engine.time + seconds;
		}

		public override bool keepWaiting {
			get { return Engine.time < until; }
		}
	}

	// A real HTTP GET (HttpClient honours http_proxy); the frame that resumes its coroutine waits for it.
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient();
		readonly Task<string> download;

		public WWW(string url) {
			download = client.GetStringAsync(url);
		}

		public string text {
			get { return download.Result; }
		}

		public string error {
			get { return download.IsFaulted ? download.Exception.InnerException.Message : null; }
		}

		public override bool keepWaiting {
			get { Task.WaitAny(download); return false; }
		}

		public void Dispose() {
		}
	}

	public struct Vector3 {
		public static readonly Vector3 zero = new Vector3(), one = new Vector3 { x = 1, y = 1, z = 1 };
		public float x, y, z;
	}

	public struct Quaternion {
		public static readonly Quaternion identity = new Quaternion();
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public static class Resources {
		// Resources/<path>.xml beside the program, else null.
		public static Object Load(string path, Type systemTypeInstance) {
			// The type is ignored and only .xml files are read, where Unity loads an asset of any
			// type from a Resources folder.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}

		public static void UnloadAsset(Object assetToUnload) {
		}
	}

	public enum NetworkReachability {
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application {
		public static string identifier = string.Empty;
		// The ad plugins' loads fail while this is NotReachable.
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public static class PlayerPrefs {
		internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int>();

		public static void SetInt(string key, int value) {
			prefs[key] = value;
		}

		public static int GetInt(string key) {
			return prefs.GetValueOrDefault(key);
		}
	}

	public class AudioClip : Object {
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			// Length, channels, frequency and stream are ignored; Unity builds a clip with that
			// many samples.
			return new AudioClip { name = name };
		}
	}

	public class AudioSource : Component {
		// Audio output is a device: the clip is logged.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Debug.Log("AudioSource: playing " + clip.name);
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		UnityAction listeners;

		public void AddListener(UnityAction call) {
			listeners += call;
		}

		public void Invoke() {
			listeners?.Invoke();
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Text : Component {
		public string text;
	}

	public class Button : Component {
		public UnityEvent onClick = new UnityEvent();

		internal override Component Clone() {
			Button copy = (Button)base.Clone();
			copy.onClick = new UnityEvent();
			return copy;
		}
	}
}

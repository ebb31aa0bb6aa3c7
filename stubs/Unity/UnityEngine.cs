// Stand-in for Unity's engine (UnityEngine): the plain part of it that the game's scripts and the
// host program call. No rendering, physics or editor: the host builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		static bool IsNull(Object InObject)
		{
			return ReferenceEquals(InObject, null) || InObject.m_Destroyed;
		}

		// A destroyed object is null and false, as in Unity.
		public static implicit operator bool(Object InObject) { return !IsNull(InObject); }
		public static bool operator ==(Object InA, Object InB)
		{
			if (IsNull(InA) || IsNull(InB))
				return IsNull(InA) && IsNull(InB);
			return ReferenceEquals(InA, InB);
		}
		public static bool operator !=(Object InA, Object InB) { return !(InA == InB); }
		public override bool Equals(object InOther) { return InOther is Object other ? this == other : InOther == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Destroy here queues the object, and at the end of the frame the whole GameObject is
		/// destroyed, even when a component is passed. No OnDestroy is called. Unity removes only
		/// the given component and calls OnDestroy on the destroyed behaviours.
		/// </summary>
		public static void Destroy(Object InObject) { Engine.s_PendingDestroy.Add(InObject); }
		public static void DestroyObject(Object InObject) { Destroy(InObject); }

		public static void DontDestroyOnLoad(Object InObject)
		{
			GameObject go = InObject as GameObject ?? ((Component)InObject).gameObject;
			go.transform.root.gameObject.m_Kept = true;
		}

		/// <summary>
		/// Instantiate casts its argument to GameObject, so passing a component throws
		/// InvalidCastException in this stub. Unity instead clones the component's GameObject and
		/// returns the copied component.
		/// </summary>
		public static Object Instantiate(Object InOriginal) { return Engine.Clone((GameObject)InOriginal); }
		public static T Instantiate<T>(T InOriginal) where T : Object { return (T)Instantiate((Object)InOriginal); }

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.s_Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components).OfType<T>().FirstOrDefault();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class AudioClip : Object {}

	public class Material : Object
	{
		public int renderQueue { get; set; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Kept;
		internal bool m_Template;

		public GameObject(string InName) : this(InName, false) {}

		internal GameObject(string InName, bool InTemplate)
		{
			name = InName;
			m_Template = InTemplate;
			m_Components.Add(new Transform { m_GameObject = this });
			if (!InTemplate)
				Engine.s_Objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Deactivating calls no OnDisable in this stub; it only lets OnEnable run again later.
		/// Unity calls OnDisable on each enabled behaviour of the object and of its children.
		/// </summary>
		public void SetActive(bool InValue)
		{
			if (m_ActiveSelf == InValue)
				return;
			m_ActiveSelf = InValue;
			Engine.Wake(this);
		}

		public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
		/// <summary>
		/// This call includes inactive children in this stub. Unity's GetComponentInChildren
		/// without an argument skips inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(true).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool InIncludeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, InIncludeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> InFound, bool InIncludeInactive)
		{
			if (!InIncludeInactive && !activeInHierarchy)
				return;
			InFound.AddRange(m_Components.OfType<T>());
			foreach (Transform child in transform.m_Children)
				child.gameObject.CollectInChildren(InFound, InIncludeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type InType)
		{
			Component component = (Component)Activator.CreateInstance(InType, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			if (!Engine.s_Building && !m_Template && activeInHierarchy)
				Engine.Wake(component);
			return component;
		}

		public void SendMessage(string InMethodName) { SendMessage(InMethodName, null); }

		public void SendMessage(string InMethodName, object InValue)
		{
			object[] args = InValue == null ? new object[0] : new object[] { InValue };
			bool received = false;
			foreach (Component component in m_Components.ToArray())
				received |= Engine.Call(component, InMethodName, args);
			if (!received)
				Debug.Log("SendMessage " + InMethodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool InIncludeInactive) { return m_GameObject.GetComponentsInChildren<T>(InIncludeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int InIndex) { return m_Children[InIndex]; }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != null)
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null)
					value.m_Children.Add(this);
				Engine.Wake(gameObject);
			}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// enabled is a plain property here, so switching it calls neither OnEnable nor OnDisable
		/// at that moment. Unity calls them as soon as the value changes on an active object.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Enabled;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator InRoutine) { return Engine.StartCoroutine(this, InRoutine, null); }

		public Coroutine StartCoroutine(string InMethodName)
		{
			MethodInfo method = Engine.FindMethod(GetType(), InMethodName, 0);
			return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), InMethodName);
		}

		public void StopCoroutine(string InMethodName)
		{
			foreach (Coroutine routine in Engine.s_Coroutines)
				if (routine.m_Owner == this && routine.m_Name == InMethodName)
					routine.m_Done = true;
		}
	}

	public class YieldInstruction {}
	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float InSeconds) { m_Seconds = InSeconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_WaitFrame;
		internal bool m_Done;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;

		// A perspective camera at its local position, looking along +z.
		public Vector3 WorldToScreenPoint(Vector3 InPosition)
		{
			Vector3 d = InPosition - transform.localPosition;
			float focal = Screen.height / 2.0f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2.0f);
			return new Vector3(Screen.width / 2.0f + d.x * focal / d.z, Screen.height / 2.0f + d.y * focal / d.z, d.z);
		}
	}

	public class Renderer : Component
	{
		public Material material { get; set; } = new Material();
	}

	public class Animator : Behaviour
	{
		// Nothing is animated here.
		public void Play(int InStateNameHash) {}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;

		public void Play() { PlayOneShot(clip); }

		// Nothing is heard here: a clip that plays is printed.
		public void PlayOneShot(AudioClip InClip)
		{
			if (!mute && InClip != null)
				Debug.Log("[sound] " + InClip.name + (loop ? " (loop)" : ""));
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public Keyframe(float InTime, float InValue) { time = InTime; value = InValue; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] InKeys) { keys = InKeys; }

		/// <summary>
		/// Evaluate interpolates in straight lines between neighbouring keys and has no tangents.
		/// Unity evaluates a curve shaped by each keyframe's tangents, so values between keys can
		/// differ from Unity's.
		/// </summary>
		public float Evaluate(float InTime)
		{
			if (keys.Length == 0)
				return 0.0f;
			if (InTime <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; ++i)
			{
				if (InTime <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (InTime - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string InMenuName) {}
	}

	public static class Debug
	{
		public static void Log(object InMessage) { Console.WriteLine(InMessage); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1.0f;
		public static float realtimeSinceStartup { get { return (float)Engine.s_Clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1080 by 1920 in this stub, whatever display there is. Unity
		/// reports the actual size of the screen or window.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; } = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
		public static bool GetKeyDown(KeyCode InKey) { return Engine.s_KeysDown.Contains(InKey); }
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		// Saved settings are written when the game quits, as in Unity.
		public static void Quit()
		{
			PlayerPrefs.Save();
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string InURL) { Debug.Log("Application.OpenURL " + InURL); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "device-" + Environment.MachineName;
	}

	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		public static int Range(int InMin, int InMax) { return s_Random.Next(InMin, InMax); }
		/// <summary>
		/// NextDouble stays below 1, so the float Range here never returns InMax. Unity's float
		/// Range can return both InMin and InMax.
		/// </summary>
		public static float Range(float InMin, float InMax) { return InMin + (float)s_Random.NextDouble() * (InMax - InMin); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_Random.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(s_Random.NextDouble());
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}

	/// <summary>
	/// Saved settings, kept in the file that the host names (Engine.PlayerPrefsPath), one
	/// "key\tvalue" a line.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					if (Engine.PlayerPrefsPath != null && File.Exists(Engine.PlayerPrefsPath))
						foreach (string line in File.ReadAllLines(Engine.PlayerPrefsPath))
						{
							string[] pair = line.Split('\t', 2);
							if (pair.Length == 2)
								s_Values[pair[0]] = pair[1];
						}
				}
				return s_Values;
			}
		}

		internal static void Reload() { s_Values = null; }

		public static int GetInt(string InKey, int InDefault = 0)
		{
			string value;
			return Values.TryGetValue(InKey, out value) && int.TryParse(value, out int result) ? result : InDefault;
		}

		public static string GetString(string InKey, string InDefault = "")
		{
			string value;
			return Values.TryGetValue(InKey, out value) ? value : InDefault;
		}

		public static void SetInt(string InKey, int InValue) { Values[InKey] = InValue.ToString(); }
		public static void SetString(string InKey, string InValue) { Values[InKey] = InValue; }

		public static void Save()
		{
			if (Engine.PlayerPrefsPath != null)
				File.WriteAllLines(Engine.PlayerPrefsPath, Values.Select(pair => pair.Key + "\t" + pair.Value));
		}
	}

	/// <summary>
	/// Assets from the game's Resources folder: .prefab (plain XML of GameObjects and component type
	/// names) gives a GameObject template, .xml and .txt a TextAsset, .wav an AudioClip.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string InPath)
		{
			string path = Path.Combine(Engine.ResourcesPath, InPath);
			Object asset;
			if (!s_Loaded.TryGetValue(path, out asset))
			{
				asset = LoadFile(path);
				s_Loaded[path] = asset;
			}
			return asset;
		}

		static Object LoadFile(string InPath)
		{
			string name = Path.GetFileName(InPath);
			if (File.Exists(InPath + ".prefab"))
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(InPath + ".prefab");
				return LoadPrefab(xml.DocumentElement, null);
			}
			foreach (string extension in new[] { ".xml", ".txt" })
				if (File.Exists(InPath + extension))
					return new TextAsset { name = name, bytes = File.ReadAllBytes(InPath + extension) };
			if (File.Exists(InPath + ".wav"))
				return new AudioClip { name = name };
			return null;
		}

		static GameObject LoadPrefab(XmlElement InElement, Transform InParent)
		{
			GameObject go = new GameObject(InElement.GetAttribute("name"), true);
			go.m_ActiveSelf = InElement.GetAttribute("active") != "false";
			if (InParent != null)
			{
				go.transform.m_Parent = InParent;
				InParent.m_Children.Add(go.transform);
			}
			foreach (string typeName in InElement.GetAttribute("components").Split(' ', StringSplitOptions.RemoveEmptyEntries))
				go.AddComponent(Engine.FindType(typeName));
			foreach (XmlElement child in InElement.ChildNodes.OfType<XmlElement>())
				LoadPrefab(child, go.transform);
			return go;
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string InName, string InValue) { m_Fields.Add(new KeyValuePair<string, string>(InName, InValue ?? string.Empty)); }
	}

	/// <summary>
	/// A real HTTP POST of the form through System.Net.Http; a coroutine that yields it waits for
	/// the answer.
	/// </summary>
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool m_Done;

		public string text { get; private set; } = string.Empty;
		public string error { get; private set; }
		public override bool keepWaiting { get { return !m_Done; } }

		public WWW(string InURL, WWWForm InForm)
		{
			s_Client.PostAsync(InURL, new FormUrlEncodedContent(InForm.m_Fields)).ContinueWith(task =>
			{
				try
				{
					HttpResponseMessage response = task.Result;
					text = response.Content.ReadAsStringAsync().Result;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.GetBaseException().Message;
				}
				m_Done = true;
			});
		}
	}

	/// <summary>
	/// What Unity's player loop does, driven by the host: the scenes it registered, one frame at a
	/// time (Start, Update, coroutines, then destroys and scene loads at the end of the frame).
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Object> s_PendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		internal static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		internal static bool s_Building;
		internal static string s_PendingScene;
		internal static int s_Frame;
		static double s_LastFrameTime;
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PlayerPrefsPath;
		public static bool QuitRequested;
		public static int SceneIndex { get; private set; } = -1;

		public static IEnumerable<GameObject> Objects { get { return s_Objects; } }

		/// <summary>
		/// Registers a scene builder; scenes get build indices in the order they are registered.
		/// </summary>
		public static void RegisterScene(string InName, Action InBuild) { s_Scenes.Add(new KeyValuePair<string, Action>(InName, InBuild)); }

		/// <summary>
		/// Forgets every object and setting, as a new start of the program would.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				DestroyNow(go);
			s_PendingDestroy.Clear();
			s_Coroutines.Clear();
			s_KeysDown.Clear();
			s_Scenes.Clear();
			s_PendingScene = null;
			SceneIndex = -1;
			QuitRequested = false;
			Time.timeScale = 1.0f;
			PlayerPrefs.Reload();
		}

		public static void PressKey(KeyCode InKey) { s_KeysDown.Add(InKey); }

		public static void Step()
		{
			++s_Frame;
			double now = s_Clock.Elapsed.TotalSeconds;
			Time.unscaledDeltaTime = (float)Math.Min(now - s_LastFrameTime, 0.333);
			s_LastFrameTime = now;
			Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour behaviour in LiveBehaviours())
				if (!behaviour.m_Started && behaviour.m_Awoken)
				{
					behaviour.m_Started = true;
					Call(behaviour, "Start", new object[0]);
				}
			foreach (MonoBehaviour behaviour in LiveBehaviours())
				if (behaviour.m_Started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					Call(behaviour, "Update", new object[0]);
			foreach (Coroutine routine in s_Coroutines.ToArray())
				Resume(routine);
			s_Coroutines.RemoveAll(routine => routine.m_Done);

			foreach (Object target in s_PendingDestroy.ToArray())
				DestroyNow(target as GameObject ?? ((Component)target).gameObject);
			s_PendingDestroy.Clear();
			s_KeysDown.Clear();
			if (s_PendingScene != null)
				LoadSceneNow();
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			return s_Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
		}

		static void LoadSceneNow()
		{
			int index = s_Scenes.FindIndex(scene => scene.Key == s_PendingScene);
			s_PendingScene = null;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.parent == null && !go.m_Kept)
					DestroyNow(go);
			s_Building = true;
			try
			{
				s_Scenes[index].Value();
			}
			finally
			{
				s_Building = false;
			}
			SceneIndex = index;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component component in go.m_Components.ToArray())
						Wake(component);
			foreach (GameObject go in s_Objects.ToArray())
				foreach (Component component in go.m_Components.ToArray())
					Call(component, "OnLevelWasLoaded", new object[] { index });
		}

		static void DestroyNow(GameObject InObject)
		{
			if (InObject.m_Destroyed)
				return;
			foreach (Transform child in InObject.transform.m_Children.ToArray())
				DestroyNow(child.gameObject);
			InObject.m_Destroyed = true;
			foreach (Component component in InObject.m_Components)
				component.m_Destroyed = true;
			if (InObject.transform.m_Parent != null)
				InObject.transform.m_Parent.m_Children.Remove(InObject.transform);
			s_Objects.Remove(InObject);
		}

		/// <summary>
		/// Awake (once) and OnEnable for the components of an object that is now active, and of its
		/// children.
		/// </summary>
		internal static void Wake(GameObject InObject)
		{
			if (s_Building || InObject.m_Template)
				return;
			if (!InObject.activeInHierarchy)
			{
				// OnEnable runs again when the object is shown again.
				foreach (MonoBehaviour behaviour in InObject.GetComponentsInChildren<MonoBehaviour>(true))
					behaviour.m_Enabled = false;
				return;
			}
			foreach (Component component in InObject.m_Components.ToArray())
				Wake(component);
			foreach (Transform child in InObject.transform.m_Children.ToArray())
				Wake(child.gameObject);
		}

		internal static void Wake(Component InComponent)
		{
			MonoBehaviour behaviour = InComponent as MonoBehaviour;
			if (behaviour == null)
				return;
			if (!behaviour.m_Awoken)
			{
				behaviour.m_Awoken = true;
				Call(behaviour, "Awake", new object[0]);
			}
			if (!behaviour.m_Enabled && behaviour.enabled)
			{
				behaviour.m_Enabled = true;
				Call(behaviour, "OnEnable", new object[0]);
			}
		}

		/// <summary>
		/// Copies a whole hierarchy: objects named "X(Clone)" at the top, components of the same
		/// types with their fields copied, references inside the hierarchy pointing at the copy.
		/// </summary>
		internal static GameObject Clone(GameObject InOriginal)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			bool building = s_Building;
			s_Building = true;
			GameObject copy = CloneTree(InOriginal, null, copies);
			s_Building = building;
			copy.name = InOriginal.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, copies);
			Wake(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject InOriginal, Transform InParent, Dictionary<Object, Object> InCopies)
		{
			GameObject copy = new GameObject(InOriginal.name);
			copy.m_ActiveSelf = InOriginal.m_ActiveSelf;
			copy.transform.m_Parent = InParent;
			if (InParent != null)
				InParent.m_Children.Add(copy.transform);
			copy.transform.localPosition = InOriginal.transform.localPosition;
			copy.transform.localRotation = InOriginal.transform.localRotation;
			copy.transform.localScale = InOriginal.transform.localScale;
			InCopies[InOriginal] = copy;
			InCopies[InOriginal.transform] = copy.transform;
			foreach (Component component in InOriginal.m_Components.Skip(1))
				InCopies[component] = copy.AddComponent(component.GetType());
			foreach (Transform child in InOriginal.transform.m_Children)
				CloneTree(child.gameObject, copy.transform, InCopies);
			return copy;
		}

		static void CopyFields(Object InFrom, Object InTo, Dictionary<Object, Object> InCopies)
		{
			for (Type type = InFrom.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				// Every instance field is copied, including private fields that are not
				// serialized. Unity's Instantiate copies only serialized fields, such as public
				// ones or those marked SerializeField, and leaves the others at their defaults.
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(InFrom);
					if (value is IList list && value.GetType().IsGenericType)
					{
						IList copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in list)
							copy.Add(Remap(item, InCopies));
						value = copy;
					}
					field.SetValue(InTo, Remap(value, InCopies));
				}
			}
		}

		static object Remap(object InValue, Dictionary<Object, Object> InCopies)
		{
			Object copy;
			return InValue is Object original && InCopies.TryGetValue(original, out copy) ? copy : InValue;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour InOwner, IEnumerator InRoutine, string InName)
		{
			Coroutine routine = new Coroutine { m_Owner = InOwner, m_Name = InName };
			if (!InOwner.gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + InOwner.name + "' is inactive!");
				return routine;
			}
			routine.m_Stack.Push(InRoutine);
			s_Coroutines.Add(routine);
			Resume(routine);
			return routine;
		}

		/// <summary>
		/// Runs a coroutine on from where it waits, if what it waits for is over: null and
		/// WaitForEndOfFrame wait a frame, WaitForSeconds scaled time, a CustomYieldInstruction until
		/// it stops waiting; a nested IEnumerator runs in place.
		/// </summary>
		static void Resume(Coroutine InRoutine)
		{
			while (!InRoutine.m_Done)
			{
				if (!InRoutine.m_Owner || !InRoutine.m_Owner.gameObject.activeInHierarchy)
					InRoutine.m_Done = true;
				else if (InRoutine.m_Wait is WaitForSeconds ? Time.time < InRoutine.m_WaitUntil
					: InRoutine.m_Wait is CustomYieldInstruction custom ? custom.keepWaiting
					: s_Frame <= InRoutine.m_WaitFrame)
					return;
				else
					Advance(InRoutine);
			}
		}

		static void Advance(Coroutine InRoutine)
		{
			IEnumerator top = InRoutine.m_Stack.Peek();
			bool moved;
			try
			{
				moved = top.MoveNext();
			}
			catch (Exception e)
			{
				Debug.Log(e);
				InRoutine.m_Done = true;
				return;
			}
			InRoutine.m_Wait = null;
			InRoutine.m_WaitFrame = -1;
			if (!moved)
			{
				InRoutine.m_Stack.Pop();
				InRoutine.m_Done = InRoutine.m_Stack.Count == 0;
			}
			else if (top.Current is IEnumerator nested)
				InRoutine.m_Stack.Push(nested);
			else
			{
				InRoutine.m_Wait = top.Current;
				InRoutine.m_WaitFrame = s_Frame;
				if (top.Current is WaitForSeconds seconds)
					InRoutine.m_WaitUntil = Time.time + seconds.m_Seconds;
			}
		}

		internal static MethodInfo FindMethod(Type InType, string InName, int InArgCount)
		{
			string key = InType.FullName + ":" + InName + ":" + InArgCount;
			MethodInfo method;
			if (!s_Methods.TryGetValue(key, out method))
			{
				for (Type type = InType; type != null && method == null; type = type.BaseType)
					method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == InName && m.GetParameters().Length == InArgCount);
				s_Methods[key] = method;
			}
			return method;
		}

		/// <summary>
		/// Sends a message to a component by name, private methods too; an exception is printed, as
		/// Unity logs it, and the frame goes on.
		/// </summary>
		internal static bool Call(Component InComponent, string InName, object[] InArgs)
		{
			MethodInfo method = FindMethod(InComponent.GetType(), InName, InArgs.Length);
			if (method == null)
				return false;
			try
			{
				method.Invoke(InComponent, InArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
			return true;
		}

		internal static Type FindType(string InName)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.Select(assembly => assembly.GetType(InName) ?? assembly.GetType("UnityEngine." + InName))
				.First(type => type != null);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		// The scene changes at the end of the frame.
		public static void LoadScene(string InName, LoadSceneMode InMode = LoadSceneMode.Single) { Engine.s_PendingScene = InName; }

		public static Scene GetActiveScene()
		{
			return new Scene { name = Engine.SceneIndex < 0 ? string.Empty : Engine.s_Scenes[Engine.SceneIndex].Key, buildIndex = Engine.SceneIndex };
		}
	}
}

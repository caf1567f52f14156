// Stand-in for the Unity 4 player loop: Time, Application (scenes from a registered build list),
// AsyncOperation, coroutines and their yield instructions, messages found by reflection, deferred
// Destroy and Instantiate's deep clone. `Engine` is the small driver the host and tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static float unscaledDelta = Engine.frameTime;
		public static float timeScale = 1f;
		public static float deltaTime { get { return unscaledDelta * timeScale; } }
		public static float fixedDeltaTime = Engine.frameTime;
		public static float timeSinceLevelLoad { get; internal set; }
		/// <summary>
		/// This advances by frameTime on each stepped frame, whatever the timeScale, rather than by
		/// wall-clock time as in Unity, so it only moves when Engine steps.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		internal static float time;
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingOn;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal object level;
		internal bool activationAllowed = true;
		internal bool loaded;
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0, 0.9 and 1 occur here, each reached after a whole stepped frame, whereas Unity's
		/// progress climbs gradually while the scene loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : (loaded ? 0.9f : 0f); } }
		public bool allowSceneActivation
		{
			get { return activationAllowed; }
			set { activationAllowed = value; }
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static int levelCount { get { return Engine.scenes.Count; } }
		/// <summary>
		/// This stays English unless a test sets it, whereas Unity reads the language of the
		/// operating system.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>
		/// This always returns false here, whatever the licence, whereas Unity reports the licence
		/// actually in use.
		/// </summary>
		public static bool HasProLicense() { return false; }

		public static void LoadLevel(int index) { Engine.pendingLoad = index; }
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }

		public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadAsync(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadAsync(name); }
	}

	public static class Engine
	{
		public const float frameTime = 1f / 60f;

		class Scene
		{
			public int index;
			public string name;
			public Action build;
		}

		internal static readonly List<object> scenes = new List<object>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		static List<Component> pendingAwake;
		static float fixedTimeAccumulator;
		internal static object pendingLoad;

		/// <summary>Exceptions thrown by game code during messages, logged and kept as Unity does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		// ---- driver ----

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			asyncLoads.Clear();
			scenes.Clear();
			Errors.Clear();
			pendingAwake = null;
			pendingLoad = null;
			fixedTimeAccumulator = 0;
			Time.timeScale = 1f;
			Time.time = 0;
			Time.timeSinceLevelLoad = 0;
			Time.realtimeSinceStartup = 0;
			Time.frameCount = 0;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			Physics.gravity = new Vector3(0, -9.81f, 0);
			Input.Reset();
			WiiUInput.Reset();
			Resources.Reset();
			PlayerPrefs.DeleteAll();
			if (resetting != null)
				resetting();
		}

		/// <summary>Run at the end of Reset by stand-ins outside this assembly (Photon clears its rooms).</summary>
		internal static event Action resetting;

		public static void RegisterScene(int index, string name, Action build = null)
		{
			scenes.RemoveAll(s => ((Scene)s).index == index);
			scenes.Add(new Scene { index = index, name = name, build = build });
			scenes.Sort((a, b) => ((Scene)a).index.CompareTo(((Scene)b).index));
		}

		public static void LoadScene(object level)
		{
			Scene scene = FindScene(level);
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.root.gameObject.keepOnLoad && go.transform.parent == null)
					DestroyNow(go);
			Application.loadedLevel = scene.index;
			Application.loadedLevelName = scene.name;
			Time.timeSinceLevelLoad = 0;
			Build(scene.build);
		}

		public static void Build(Action build)
		{
			bool outer = pendingAwake == null;
			if (outer)
				pendingAwake = new List<Component>();
			try
			{
				if (build != null)
					build();
			}
			finally
			{
				if (outer)
				{
					List<Component> awake = pendingAwake;
					pendingAwake = null;
					foreach (Component c in awake)
						Awake(c);
				}
			}
		}

		public static GameObject Prefab(GameObject go)
		{
			MarkPrefab(go);
			return go;
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static void StepSeconds(float seconds)
		{
			Step(Mathf.CeilToInt(seconds / frameTime - 0.001f));
		}

		public static bool StepUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		// ---- the frame ----

		static void Frame()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += frameTime;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Input.Tick();
			WiiUInput.Tick();

			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.awoken && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
				{
					b.started = true;
					Invoke(b, "Start", null, true);
				}

			fixedTimeAccumulator += Time.deltaTime;
			while (fixedTimeAccumulator >= Time.fixedDeltaTime - 1e-5f && Time.timeScale > 0)
			{
				fixedTimeAccumulator -= Time.fixedDeltaTime;
				Send("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Resume(typeof(WaitForFixedUpdate));
				FlushDestroyed();
			}

			Send("Update");
			Resume(null);
			FlushDestroyed();
			Send("LateUpdate");
			// OnGUI runs once per frame here, with no GUI event, whereas Unity calls it at least
			// twice a frame, once per event such as layout and repaint.
			Send("OnGUI");
			Resume(typeof(WaitForEndOfFrame));
			FlushDestroyed();

			foreach (AsyncOperation op in asyncLoads.ToArray())
			{
				if (!op.loaded)
					op.loaded = true;
				else if (op.activationAllowed)
				{
					asyncLoads.Remove(op);
					pendingLoad = op.level;
					op.isDone = true;
				}
			}
			if (pendingLoad != null)
			{
				object level = pendingLoad;
				pendingLoad = null;
				LoadScene(level);
				foreach (GameObject go in objects.ToArray())
					if (go.activeInHierarchy)
						SendMessage(go, "OnLevelWasLoaded", Application.loadedLevel);
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour)
						all.Add((MonoBehaviour)c);
			return all;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
					Invoke(b, message, null, true);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
			methods[key] = found;
			return found;
		}

		static void Invoke(MonoBehaviour target, string message, object arg, bool coroutineStart)
		{
			MethodInfo method = FindMethod(target.GetType(), message);
			if (method == null)
				return;
			try
			{
				object result = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (coroutineStart && result is IEnumerator)
					StartCoroutine(target, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Errors.Add(e.InnerException);
				Debug.Log(e.InnerException.ToString());
			}
		}

		/// <summary>Sends a message to every MonoBehaviour on the object that has it (0 or 1 parameter).</summary>
		internal static void SendMessage(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					Invoke((MonoBehaviour)c, message, arg, true);
		}

		/// <summary>Sends a message once to every active GameObject that has a MonoBehaviour.</summary>
		internal static void Broadcast(string message, object arg = null)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					SendMessage(go, message, arg);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			Advance(co);
			if (!co.done)
				coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				co.done = true;
				Errors.Add(e);
				Debug.Log(e.ToString());
				return;
			}
			co.waitingOn = co.routine.Current;
			co.frame = Time.frameCount;
			if (co.waitingOn is WaitForSeconds)
				co.resumeAt = Time.time + ((WaitForSeconds)co.waitingOn).seconds;
		}

		static void Resume(Type phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				object wait = co.waitingOn;
				bool ready;
				// Anything yielded that is not a known wait, such as another Coroutine or an
				// AsyncOperation, resumes on the next frame here. Unity instead waits for that
				// coroutine to finish or for the load to be done.
				if (phase == null)
					ready = co.frame < Time.frameCount && !(wait is WaitForFixedUpdate) && !(wait is WaitForEndOfFrame) && (!(wait is WaitForSeconds) || Time.time >= co.resumeAt - 1e-5f);
				else
					ready = phase.IsInstanceOfType(wait);
				if (ready)
					Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void Added(Component c)
		{
			if (c.gameObject.isPrefab || !c.gameObject.activeInHierarchy)
				return;
			if (pendingAwake != null)
				pendingAwake.Add(c);
			else
				Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.awoken || c.destroyed || c.gameObject.isPrefab || !c.gameObject.activeInHierarchy)
				return;
			c.awoken = true;
			if (c is MonoBehaviour)
				Invoke((MonoBehaviour)c, "Awake", null, false);
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				Added(c);
			foreach (Transform child in go.transform.children.ToArray())
				AwakeHierarchy(child.gameObject);
		}

		internal static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			objects.Remove(go);
			if (pendingAwake != null)
				pendingAwake.RemoveAll(c => c.gameObject == go);
			foreach (Transform child in go.transform.children)
				MarkPrefab(child.gameObject);
		}

		/// <summary>Live objects of type T (GameObjects or components) on active GameObjects.</summary>
		internal static IEnumerable<T> Find<T>() where T : Object
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (go is T)
					yield return go as T;
				foreach (Component c in go.components.ToArray())
					if (c is T && !c.destroyed)
						yield return c as T;
			}
		}

		/// <summary>Every live component of type T, inactive objects included (for physics).</summary>
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (c is T && !c.destroyed)
							yield return (T)c;
		}

		internal static Type TypeByName(string name)
		{
			Type type;
			if (typesByName.TryGetValue(name, out type))
				return type;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type t in assembly.GetTypes())
					if (t.Name == name && typeof(Component).IsAssignableFrom(t))
						type = t;
			typesByName[name] = type;
			return type;
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj)
				destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void FlushDestroyed()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
				if (entry.Value <= Time.time + 1e-5f)
				{
					destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else
			{
				// A Transform passed here is removed like any other component, whereas Unity
				// refuses to destroy a Transform and logs an error.
				DestroyComponent((Component)obj);
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			if (c.awoken && c is MonoBehaviour)
				Invoke((MonoBehaviour)c, "OnDestroy", null, false);
			c.destroyed = true;
			coroutines.RemoveAll(co => co.owner == c);
		}

		// ---- scenes ----

		static Scene FindScene(object level)
		{
			foreach (Scene s in scenes)
				if (level is int ? s.index == (int)level : s.name == (string)level)
					return s;
			// A level missing from the list throws here. LoadLevelAsync throws at once, and a
			// queued LoadLevel throws when it runs at the end of the frame. Unity logs an error
			// rather than throwing.
			throw new ArgumentException("Level '" + level + "' is not in the build list.");
		}

		internal static AsyncOperation LoadAsync(object level)
		{
			FindScene(level);
			AsyncOperation op = new AsyncOperation { level = level };
			asyncLoads.Add(op);
			return op;
		}

		// ---- instantiate ----

		internal static Dictionary<Object, Object> Clone(GameObject source, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> created = new List<Component>();
			bool outer = pendingAwake == null;
			if (outer)
				pendingAwake = new List<Component>();
			GameObject copy = CloneObjects(source, null, map, created);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in created)
				CopyFields(map[c], c, map);
			if (outer)
			{
				List<Component> awake = pendingAwake;
				pendingAwake = null;
				foreach (Component c in awake)
					Awake(c);
			}
			return map;
		}

		static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> created)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			if (parent != null)
				copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component added = (Component)Activator.CreateInstance(c.GetType(), true);
				added.owner = copy;
				copy.components.Add(added);
				map[c] = added;
				created.Add(c);
			}
			foreach (Transform child in source.transform.children)
				CloneObjects(child.gameObject, copy.transform, map, created);
			foreach (Component c in copy.components)
				if (!(c is Transform))
					Added(c);
			return copy;
		}

		static readonly object skip = new object();

		static void CopyFields(Object target, Object source, Dictionary<Object, Object> map)
		{
			if (source is Behaviour)
				((Behaviour)target).enabledValue = ((Behaviour)source).enabledValue;
			for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || t.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField), false)))
					{
						object value = CopyValue(f.GetValue(source), map);
						if (value != skip)
							f.SetValue(target, value);
					}
		}

		// Copies a value as Unity's serializer does: references into the cloned hierarchy point at the
		// clones, arrays, lists and [Serializable] classes are copied, what Unity does not serialize is skipped.
		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			Object unityObject = value as Object;
			if (unityObject != null)
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
				return value;
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object item = CopyValue(source.GetValue(i), map);
					copy.SetValue(item == skip ? null : item, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object itemCopy = CopyValue(item, map);
					copy.Add(itemCopy == skip ? null : itemCopy);
				}
				return copy;
			}
			if (!type.IsSerializable || type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type))
				return skip;
			object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			// Every field of a nested class is copied here, private, [NonSerialized] and readonly
			// ones included. Unity's serializer applies the same field rules inside nested
			// [Serializable] classes as it does on the component itself.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object fieldValue = CopyValue(f.GetValue(value), map);
					f.SetValue(clone, fieldValue == skip ? null : fieldValue);
				}
			return clone;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}

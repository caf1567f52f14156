// Stand-in for Unity 4's Resources (a registry the host and tests fill; blank placeholders otherwise),
// PlayerPrefs (in memory) and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		// Driver: what Load gives for this path (a GameObject should already be an Engine.Prefab).
		public static void Register(string path, Object obj) { registered[path] = obj; }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// A registered object of the wrong type gives null, as Unity; a path never registered gives a blank placeholder.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object obj;
			if (registered.TryGetValue(path, out obj))
				return As(obj, systemTypeInstance);
			string key = systemTypeInstance.FullName + ":" + path;
			if (!placeholders.TryGetValue(key, out obj) || obj == null)
				placeholders[key] = obj = Placeholder(path, systemTypeInstance);
			return obj;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = path.TrimEnd('/');
			List<T> found = new List<T>();
			foreach (KeyValuePair<string, Object> entry in registered)
			{
				if (folder.Length > 0 && entry.Key != folder && !entry.Key.StartsWith(folder + "/")) continue;
				T obj = As(entry.Value, typeof(T)) as T;
				if (obj != null) found.Add(obj);
			}
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		static Object As(Object obj, Type type)
		{
			if (obj == null) return null;
			if (type.IsInstanceOfType(obj)) return obj;
			GameObject go = obj as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		// A prefab GameObject (holding the component if one was asked for) or a blank asset of the type.
		static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Engine.Prefab(new GameObject(name));
				if (!typeof(Component).IsAssignableFrom(type)) return go;
				return go.GetComponent(type) ?? go.AddComponent(type);
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		internal static void Reset()
		{
			registered.Clear();
			placeholders.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { strings[key] = value; }

		public static void DeleteAll() { strings.Clear(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

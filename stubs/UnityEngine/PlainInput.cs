// Stand-in for Unity 4's Input, Screen, Debug and TouchScreenKeyboard: keys, buttons, axes, touches and the
// keyboard are set by the host and tests; Debug.Log writes to standard output; nothing else has effects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53,
		N = 110,
		Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad9 = 265
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		// Held state changes at once; down and up edges show during the frame after the change.
		sealed class Edges<T>
		{
			readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();
			readonly HashSet<T> nextDown = new HashSet<T>(), nextUp = new HashSet<T>();

			public bool Held(T k) { return held.Contains(k); }
			public bool Down(T k) { return down.Contains(k); }
			public bool Up(T k) { return up.Contains(k); }

			public void Set(T k, bool on)
			{
				if (on ? held.Add(k) : held.Remove(k))
					(on ? nextDown : nextUp).Add(k);
			}

			public void Tick()
			{
				down.Clear(); down.UnionWith(nextDown); nextDown.Clear();
				up.Clear(); up.UnionWith(nextUp); nextUp.Clear();
			}

			public void Reset() { held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear(); }
		}

		static readonly Edges<KeyCode> keys = new Edges<KeyCode>();
		static readonly Edges<string> buttons = new Edges<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static bool GetKey(KeyCode key) { return keys.Held(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Down(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.Up(key); }
		public static bool GetButtonDown(string buttonName) { return buttons.Down(buttonName); }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		// Driver for the host and tests.
		public static void SetKey(KeyCode key, bool down) { keys.Set(key, down); }
		public static void SetButton(string buttonName, bool down) { buttons.Set(buttonName, down); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetTouches(params Touch[] touches) { touchList = (Touch[])touches.Clone(); }

		// Called by the engine at the start of each frame.
		internal static void Tick()
		{
			keys.Tick();
			buttons.Tick();
		}

		// Called by Engine.Reset: keys, buttons, axes, touches, the on-screen keyboard and the microphone.
		internal static void Reset()
		{
			keys.Reset();
			buttons.Reset();
			axes.Clear();
			touchList = new Touch[0];
			TouchScreenKeyboard.Reset();
			Microphone.End(null);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}

	// Nothing is shown: the host and tests fill in text and set done or wasCanceled on TouchScreenKeyboard.current.
	public class TouchScreenKeyboard
	{
		public string text;
		public bool done;
		public bool wasCanceled;
		public int targetScreenIndex;	// Wii U: 0 = TV, 1 = GamePad (the game sets it on the instance)

		TouchScreenKeyboard() { }

		public bool active { get { return !done && !wasCanceled; } }

		// Driver: the keyboard opened last, or null.
		public static TouchScreenKeyboard current { get; private set; }

		public static bool visible { get { return current != null && current.active; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
		{
			current = new TouchScreenKeyboard { text = text ?? "" };
			return current;
		}

		internal static void Reset() { current = null; }
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Spanish = 34
	}
}

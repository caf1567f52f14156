using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in, InputParser and the game's managers are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game for a test as the host does, each time as a new process would.</summary>
public static class World
{
	/// <summary>
	/// The process id keeps test runs in separate processes off each other's save file.
	/// </summary>
	static readonly string save = Path.Combine(Path.GetTempPath(), "Runbow-tests-" + Environment.ProcessId + ".sav");

	static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();

	/// <summary>Notes the game's static state as a new process has it, before any test runs.</summary>
	[ModuleInitializer]
	internal static void NoteStatics()
	{
		AppDomain.CurrentDomain.ProcessExit += delegate { File.Delete(save); };
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			if (type.IsGenericTypeDefinition)
				continue;
			// Running the static constructor first means the noted values are the initialized
			// ones, not the zero defaults.
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly)
					statics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
		}
	}

	static object Copy(object value)
	{
		if (value is Array)
		{
			// Clone is shallow, so each element is copied too; this covers jagged arrays.
			Array copy = (Array)((Array)value).Clone();
			for (int i = 0; i < copy.Length; i++)
				copy.SetValue(Copy(copy.GetValue(i)), i);
			return copy;
		}
		// A generic collection is rebuilt through its constructor that takes a collection; its
		// elements are shared, not copied.
		if (value is ICollection && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	/// <summary>A new start: the engine and its stand-ins reset, the game's static state back to what a new process has. The save file stays.</summary>
	public static void NewStart()
	{
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> field in statics)
			field.Key.SetValue(null, Copy(field.Value));
		// Set after the restore, which would otherwise put path back to its first value.
		SaveManager.path = save;
	}

	/// <summary>Loads scene 0 and runs its first frame. Without keepSave it is a new console: no save file, nothing bought.
	/// managers, if given, sets inspector data of "_GameManager" that the repo does not hold, before its Awake.</summary>
	public static void Boot(bool keepSave = false, Action<GameObject> managers = null)
	{
		NewStart();
		if (!keepSave)
		{
			File.Delete(save);
			WiiUAocPlugin.ClearPurchasesForTest();
		}
		global::Boot.RegisterScenes();
		if (managers != null)
			Engine.RegisterScene(0, "MenuLogo", delegate { global::Boot.BuildBootScene(); managers(GameObject.Find("_GameManager")); });
		Engine.LoadScene(0);
		Engine.Step();
	}

	/// <summary>Boots and does what the logo scene does: the transition to the main menu, built by buildMenu if given.</summary>
	public static void ToMainMenu(bool keepSave = false, Action buildMenu = null, Action<GameObject> managers = null)
	{
		Boot(keepSave, managers);
		if (buildMenu != null)
			Engine.RegisterScene(global::Boot.MainMenu, "MenuPress", buildMenu);
		GameManager.instance.BackToMenu();
		GameManager.instance.CreateTransition();
		FinishTransition();
	}

	public static void FinishTransition()
	{
		// The limit is 600 frames, which is ten seconds at 60 frames a second.
		Assert.True(Engine.StepUntil(() => !LevelTransition.instance, 60 * 10), "the transition did not end");
	}
}

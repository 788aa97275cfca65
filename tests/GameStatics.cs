using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// The game's statics (GameStatus, LevelStatus, PlayerSpeech...) as a new process has them: taken before any test
// runs and put back each time the engine is reset, so that every test starts as a fresh run of the program.
static class GameStatics
{
	static readonly List<KeyValuePair<FieldInfo, object>> pristine = new List<KeyValuePair<FieldInfo, object>>();

	[ModuleInitializer]
	internal static void Remember()
	{
		foreach (Type type in typeof(GameStatus).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters || type.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) pristine.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
		}
		Engine.OnReset += () => { foreach (KeyValuePair<FieldInfo, object> p in pristine) p.Key.SetValue(null, Copy(p.Value)); };
	}

	// Arrays and lists are the game's own to change: each run gets its own copy.
	static object Copy(object value)
	{
		if (value is Array array) return array.Clone();
		if (value is IList list && value.GetType().IsGenericType)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list) copy.Add(item);
			return copy;
		}
		return value;
	}
}

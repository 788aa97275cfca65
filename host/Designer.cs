// What a scene file gives for free in Unity, for the scene builders: blank placeholder art (a texture, a sound,
// a GUI skin with named styles), and the serializer's habit of handing a component its unset arrays as empty
// ones (code-made objects get null).
using System;
using System.Reflection;
using UnityEngine;

public static class Designer
{
	// Unity's built-in "Ignore Raycast" layer: the levels' trigger zones lie on it, so rays (and the bullets, whose mask
	// leaves it out) pass through them; the characters' hit boxes stay on the default layer.
	public const int ignoreRaycast = 2;

	public static Texture2D Texture(string name, int width = 64, int height = 64)
	{
		return new Texture2D(width, height) { name = name };
	}

	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>A GUISkin whose custom styles carry the given names, in order (a style's index is its place).</summary>
	public static GUISkin Skin(string name, params string[] customStyles)
	{
		GUISkin skin = new GUISkin { name = name };
		skin.window.padding = new RectOffset(12, 12, 30, 12);
		skin.customStyles = new GUIStyle[customStyles.Length];
		for (int i = 0; i < customStyles.Length; i++) skin.customStyles[i] = new GUIStyle { name = customStyles[i] };
		return skin;
	}

	// A man-sized character body: its CharacterController and the CharacterMotor that moves it.
	public static GameObject Character(string name, Vector3 position)
	{
		GameObject body = new GameObject(name);
		body.transform.position = position;
		CharacterController controller = body.AddComponent<CharacterController>();
		controller.height = 1.8f;
		controller.radius = 0.35f;
		controller.center = new Vector3(0, 0.9f, 0);
		body.AddComponent<CharacterMotor>();
		return body;
	}

	public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	// A man's bones in his body, Hips/Spine/Neck/Head: returns the head, whose parents are the others.
	public static Transform Bones(GameObject body)
	{
		GameObject spine = Child(Child(body, "Hips", new Vector3(0, 0.95f, 0)), "Spine", new Vector3(0, 0.15f, 0));
		return Child(Child(spine, "Neck", new Vector3(0, 0.45f, 0)), "Head", new Vector3(0, 0.12f, 0)).transform;
	}

	/// <summary>Null arrays on the component (and in its serializable settings) become empty, as a scene holds them.</summary>
	public static T Serialized<T>(T o) { EmptyArrays(o, 0); return o; }

	static void EmptyArrays(object o, int depth)
	{
		if (o == null || depth > 3) return;
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
			object v = f.GetValue(o);
			if (f.FieldType.IsArray && v == null) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			else if (v is Array a)
			{
				foreach (object e in a) if (e != null && !(e is UnityEngine.Object) && e.GetType().IsDefined(typeof(SerializableAttribute), false)) EmptyArrays(e, depth + 1);
			}
			else if (v != null && f.FieldType.IsClass && f.FieldType != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)
				&& f.FieldType.IsDefined(typeof(SerializableAttribute), false))
				EmptyArrays(v, depth + 1);
		}
	}
}

// Stand-in for the Unity player's own loop (no Unity API of this name): it holds the scene's objects, wakes
// components, runs frames (Start, FixedUpdate, physics, Update, coroutines, LateUpdate, OnGUI, destroys, level
// loads), delivers messages by reflection and loads the scenes that the host registers. The host and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<MonoBehaviour> toWake;
		static string pendingLevel;
		static bool pendingAdditive;

		/// <summary>Exceptions the game's code threw in messages; logged and passed over, as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static string loadedLevelName = "";
		public static int loadedLevel;
		public static bool quitRequested;
		/// <summary>Raised by Reset, after the objects are gone: each part of the stand-in (and a test run) starts anew.</summary>
		public static event Action OnReset;

		/// <summary>Forgets every object, scene, timer and input: a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); scenes.Clear(); sceneOrder.Clear(); pendingDestroys.Clear(); exceptions.Clear();
			Coroutines.Clear(); Invokes.Clear();
			toWake = null; pendingLevel = null; loadedLevelName = ""; loadedLevel = 0; quitRequested = false;
			Time.Reset(); Random.InitState(0);
			if (OnReset != null) OnReset();
		}

		public static void RegisterScene(string name, Action builder)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = builder;
		}
		public static bool HasScene(string name) { return name != null && scenes.ContainsKey(name); }

		/// <summary>Runs a builder as a scene is deserialized: objects wake only once it is done.</summary>
		public static void Build(Action builder)
		{
			bool outer = toWake == null;
			if (outer) toWake = new List<MonoBehaviour>();
			try { builder(); }
			finally
			{
				if (outer)
				{
					List<MonoBehaviour> wake = toWake;
					toWake = null;
					foreach (MonoBehaviour mb in wake) Wake(mb);
					foreach (MonoBehaviour mb in wake) Enable(mb);
				}
			}
		}

		/// <summary>Loads a registered scene now, as at the end of a frame.</summary>
		public static void LoadScene(string name, bool additive)
		{
			if (!HasScene(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && !go.isPrefab && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
				loadedLevelName = name;
				loadedLevel = sceneOrder.IndexOf(name);
				Time.LevelLoaded();
			}
			Build(scenes[name]);
			if (!additive)
				foreach (MonoBehaviour mb in Behaviours(false)) Call(mb, "OnLevelWasLoaded", loadedLevel, true);
		}
		internal static void RequestLoad(string name, bool additive)
		{
			if (pendingLevel != null && !pendingAdditive && additive) return;
			pendingLevel = name; pendingAdditive = additive;
		}
		internal static bool IsLoading { get { return pendingLevel != null; } }
		// True while a scene builder runs: engine parts wait for it to end before they wake (play on awake).
		internal static bool IsBuilding { get { return toWake != null; } }

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>The player closing: OnApplicationQuit to every active script, as Unity sends it before it quits.</summary>
		public static void Shutdown() { foreach (MonoBehaviour mb in Behaviours(true)) Call(mb, "OnApplicationQuit"); }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame()
		{
			Time.NextFrame();
			foreach (MonoBehaviour mb in Behaviours(true))
				if (!mb.started && mb.awoken && Live(mb)) { mb.started = true; Call(mb, "Start"); }
			// Runs exactly one fixed step per frame whenever time runs, unlike Unity, which runs
			// as many FixedUpdate and physics steps as the elapsed time calls for, none or
			// several.
			if (Time.timeScale > 0f)
			{
				Time.inFixedStep = true;
				foreach (MonoBehaviour mb in Behaviours(true)) if (Live(mb)) Call(mb, "FixedUpdate");
				Guard(Physics.Simulate);
				Coroutines.Run(Coroutines.Phase.Fixed);
				Time.inFixedStep = false;
			}
			foreach (MonoBehaviour mb in Behaviours(true)) if (Live(mb) && mb.started) Call(mb, "Update");
			Invokes.Run();
			Coroutines.Run(Coroutines.Phase.Update);
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (!c.destroyed) Guard(c.EngineUpdate);
			foreach (MonoBehaviour mb in Behaviours(true)) if (Live(mb) && mb.started) Call(mb, "LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, whereas Unity calls it several times a frame, once
			// for each GUI event such as layout and repaint.
			foreach (MonoBehaviour mb in Behaviours(true)) if (Live(mb) && mb.started) Call(mb, "OnGUI");
			GUI.EndFrame();
			Coroutines.Run(Coroutines.Phase.EndOfFrame);
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
				if (d.Value <= Time.time + Time.epsilon || d.Key.destroyed)
				{
					pendingDestroys.Remove(d);
					if (!d.Key.destroyed) DestroyNow(d.Key);
				}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel; bool additive = pendingAdditive;
				pendingLevel = null;
				LoadScene(level, additive);
			}
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }
		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { LogException(e); }
		}
		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- objects ----
		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> Live() { return objects.FindAll(go => !go.destroyed && !go.isPrefab); }
		internal static List<Object> FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}
		internal static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb && !mb.destroyed && (!enabledOnly || mb.enabled)) found.Add(mb);
			return found;
		}

		/// <summary>Marks a GameObject as a prefab: an asset that is not in the scene, outlives level loads, and whose clones are active.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.isPrefab = true;
			return go;
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !c.gameObject.activeInHierarchy) return;
			if (toWake != null) { toWake.Add(mb); return; }
			Wake(mb);
			Enable(mb);
		}
		static void Wake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Call(mb, "Awake");
		}
		static void Enable(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
			Call(mb, "OnEnable");
		}

		internal static List<Behaviour> ActiveBehaviours(GameObject go)
		{
			List<Behaviour> found = new List<Behaviour>();
			if (go.activeInHierarchy)
				foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>()) if (mb.enabled) found.Add(mb);
			return found;
		}
		internal static void ActivationChanged(GameObject go, List<Behaviour> before)
		{
			List<Behaviour> after = ActiveBehaviours(go);
			foreach (Behaviour b in before)
				if (!after.Contains(b)) { Call((MonoBehaviour)b, "OnDisable"); Coroutines.Stop((MonoBehaviour)b, c => true); }
			if (!go.activeInHierarchy) return;
			List<MonoBehaviour> all = new List<MonoBehaviour>(go.GetComponentsInChildren<MonoBehaviour>());
			if (toWake != null) { foreach (MonoBehaviour mb in all) if (!mb.awoken && !toWake.Contains(mb)) toWake.Add(mb); return; }
			foreach (MonoBehaviour mb in all) Wake(mb);
			foreach (Behaviour b in after) if (!before.Contains(b)) Enable((MonoBehaviour)b);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (toWake != null) { if (!mb.awoken && !toWake.Contains(mb)) toWake.Add(mb); return; }
			if (mb.enabled) { Wake(mb); Enable(mb); }
			else Call(mb, "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj is GameObject || obj is Component) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			else obj.destroyed = true;
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) Finish(c, active);
				go.destroyed = true;
				if (go.transform.parentTf != null) go.transform.parentTf.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (comp != null)
			{
				// Unity refuses to destroy a Transform and logs an error, while here destroying
				// one destroys its whole GameObject, children included.
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				Finish(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}
		static void Finish(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (active && mb.enabled) Call(mb, "OnDisable");
				if (mb.awoken) Call(mb, "OnDestroy");
				Coroutines.Stop(mb, x => true);
				Invokes.Cancel(mb, null);
			}
			c.destroyed = true;
		}

		// ---- Instantiate: a hierarchy cloned with its serialized fields, references inside it pointed at the clones ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// A shallow MemberwiseClone given a new id, so reference fields such as lists stay
				// shared with the original, whereas Unity copies an asset such as a
				// ScriptableObject through serialization.
				Object copy = (Object)CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = null;
			Build(() =>
			{
				root = CopyTree(source, null, map);
				root.name = source.name + "(Clone)";
				// Unity leaves a clone inactive when the prefab's root is inactive, but here the
				// clone root of a prefab is always made active.
				if (source.isPrefab) root.activeSelfFlag = true;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
				if (toWake != null) foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) if (!toWake.Contains(mb)) toWake.Add(mb);
			});
			return map[original];
		}
		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.activeSelfFlag = source.activeSelfFlag;
			go.tag = source.tag; go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.parentTf = parent;
			if (parent != null) parent.children.Add(go.transform);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}
		static object CloneAsset(Object original)
		{
			MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)memberwiseClone.Invoke(original, null);
			typeof(Object).GetField("id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, Object.NewId());
			return copy;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false);
					if (serialized && Serializable(f.FieldType)) yield return f;
				}
		}
		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || (!t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in list) copy.Add(CopyValue(e, map, depth));
				return copy;
			}
			if (depth > 7) return null;
			object clone = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in SerializedFields(t)) f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1));
			return clone;
		}

		// ---- messages ----
		internal static Type TypeByName(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}
		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
		{
			string key = type.FullName + "." + name + (hasValue ? "/" + (value == null ? "null" : value.GetType().FullName) : "");
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo noArgs = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethod) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && noArgs == null) noArgs = m;
					if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
				}
			found = found ?? noArgs;
			methods[key] = found;
			return found;
		}
		/// <summary>Calls a message on one script, as Unity does (a coroutine receiver is started); true if it has one.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object value = null, bool hasValue = false)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, value, hasValue);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
				if (result is IEnumerator routine) Coroutines.Start(mb, routine, null);
			}
			catch (Exception e) { LogException(e); }
			return true;
		}
		internal static bool Send(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.activeInHierarchy) return false;
			bool got = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) got |= Call(mb, name, value, hasValue);
			return got;
		}
	}
}

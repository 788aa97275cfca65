// Stand-in for Unity's GameObject (UnityEngine): a named, tagged holder of components in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroy;
		internal bool isPrefab;
		Transform tf;

		/// <summary>
		/// Any string is accepted here, while Unity rejects setting a tag that is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tf = new Transform();
			tf.Attach(this);
			this.components.Add(tf);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isPrefab) return false;
				for (Transform t = tf; t != null; t = t.parentTf)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			List<Behaviour> before = Engine.ActiveBehaviours(this);
			activeSelfFlag = value;
			Engine.ActivationChanged(this, before);
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			components.Add(c);
			Engine.Added(c);
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// This stub honours only m_Type0 of each RequireComponent, while Unity also adds
				// the types given in m_Type1 and m_Type2.
				Type need = ((RequireComponent)a).m_Type0;
				if (GetComponent(need) == null) AddComponent(need);
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return GetComponent(Engine.TypeByName(type)); }
		public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(tf, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			GameObject go = t.gameObject;
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in t.children.ToArray()) Collect(child, type, includeInactive, found);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
		/// <summary>
		/// Unity returns only components on active objects here, but this stub also returns one
		/// found on an inactive object.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = tf; t != null; t = t.parentTf)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }
		void SendMessage(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			bool got = Engine.Send(this, methodName, value, hasValue);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
		public void SendMessageUpwards(string methodName) { SendUp(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendUp(methodName, null, options, false); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendUp(methodName, value, options, true); }
		void SendUp(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			bool got = false;
			for (Transform t = tf; t != null; t = t.parentTf) got |= Engine.Send(t.gameObject, methodName, value, hasValue);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver on " + name);
		}
		public void BroadcastMessage(string methodName) { Broadcast(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void BroadcastMessage(string methodName, object parameter) { Broadcast(methodName, parameter, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Broadcast(methodName, null, options, false); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Broadcast(methodName, parameter, options, true); }
		void Broadcast(string methodName, object value, SendMessageOptions options, bool hasValue)
		{
			bool got = false;
			foreach (Transform t in tf.GetComponentsInChildren<Transform>()) got |= Engine.Send(t.gameObject, methodName, value, hasValue);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
		}

		// There are no skinned meshes to pose here: sampling a clip changes nothing.
		public void SampleAnimation(AnimationClip clip, float time) { }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject root in Engine.Live())
					if (root.activeInHierarchy && root.transform.parent == null && root.name == parts[0])
					{
						Transform t = root.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.Live()) if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws;
		/// FindGameObjectsWithTag likewise gives an empty array instead of throwing.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.Live()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Live().FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}

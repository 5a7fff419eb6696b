// Stand-in for Unity's UnityEngine.GameObject (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		internal bool _activeSelf = true;
		// A prefab (registered with Engine.RegisterPrefab): in no scene and never woken.
		internal bool _isAsset;
		// The scene of a root object; children belong to the scene of their root.
		internal Scene _scene;
		string _tag = "Untagged";

		/// <summary>
		/// Any int is kept as the layer in this stub, unlike Unity, which logs an error for a layer
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Player.Register(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted and compared as a tag in this stub, unlike Unity, which raises an
		/// error when a tag not defined in the project is set or passed to CompareTag.
		/// </summary>
		public string tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return _tag == tag;
		}

		public Scene scene
		{
			get { return _transform.root.gameObject._scene; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get {
				Transform p = _transform.parent;
				return _activeSelf && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			_activeSelf = value;
			if (!_dead)
				Player.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType.IsAbstract || componentType == typeof(Transform)) {
				Debug.LogError("AddComponent can't add a component of type " + componentType.Name);
				return null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null) {
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because it disallows multiple components");
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			Player.Register(c);
			if (!_dead)
				Player.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._dead && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, list, false, true);
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(type, list, true, includeInactive);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = _transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					t.gameObject.Collect(type, list, false, true);
			return list.ToArray();
		}

		void Collect(Type type, List<Component> list, bool children, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in _components)
				if (!c._dead && type.IsInstanceOfType(c))
					list.Add(c);
			if (children)
				foreach (Transform child in _transform._children.ToArray())
					child.gameObject.Collect(type, list, true, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			Player.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Player.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Player.SendMessage(this, methodName, value, true, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = _transform; t != null; t = t.parent)
				received |= Player.SendMessage(t.gameObject, methodName, null, false, SendMessageOptions.DontRequireReceiver);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			BroadcastMessage(methodName, parameter, true, options);
		}

		void BroadcastMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			Player.CollectTree(this, targets);
			bool received = false;
			foreach (GameObject go in targets)
				received |= Player.SendMessage(go, methodName, value, hasValue, SendMessageOptions.DontRequireReceiver);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Only active objects of the loaded scenes; a name with '/' is a path ("/A/B": A is a root).
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				bool fromRoot = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Player.gameObjects.ToArray()) {
					if (!Player.IsLive(go) || fromRoot && go.transform.parent != null || go.name != rootName)
						continue;
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Player.gameObjects.ToArray())
				if (Player.IsLive(go) && go.name == name)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Player.gameObjects.FindAll(go => Player.IsLive(go) && go._tag == tag).ToArray();
		}
	}
}

// Stand-in for the Unity engine (GameObject): a plain host that lets the scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_dontDestroy;
		[NonSerialized] internal bool m_asset;
		[NonSerialized] internal Transform m_transform;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_asset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			World.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, where Unity accepts only layers 0 to 31 and reports an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, where Unity throws for a tag that is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_activeSelf) return false;
				Transform p = m_transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		internal bool IsAsset { get { return m_transform.root.gameObject.m_asset; } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			World.SetActive(this, value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return World.AddComponent(this, componentType); }
		public Component AddComponent(string className)
		{
			Type t = World.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no script named " + className);
				return null;
			}
			return AddComponent(t);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponentsList(typeof(T)).ConvertAll(c => (T)(object)c).ToArray(); }
		public Component[] GetComponents(Type type) { return Typed(GetComponentsList(type), type); }
		internal List<Component> GetComponentsList(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			foreach (Transform t in transform.Walk())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildrenList(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray();
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Typed(GetComponentsInChildrenList(type, includeInactive), type); }
		static Component[] Typed(List<Component> list, Type type)
		{
			var array = (Component[])Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
			list.CopyTo(array);
			return array;
		}
		internal List<Component> GetComponentsInChildrenList(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			foreach (Transform t in transform.Walk())
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponentsList(type));
			return list;
		}

		public void SendMessage(string methodName) { World.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { World.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { World.SendMessage(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { World.SendMessage(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName) { World.BroadcastMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { World.BroadcastMessage(this, methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { World.BroadcastMessage(this, methodName, null, false, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { World.BroadcastMessage(this, methodName, parameter, true, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public static GameObject Find(string name) { return World.Find(name); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object carries simply gives an empty array here, where Unity throws
			// for a tag that is not defined; as in Unity, only objects active in the hierarchy are
			// matched.
			return World.SceneObjects().FindAll(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}
}

// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour): a plain host that lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		[NonSerialized] internal bool m_awoken;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
		}
		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return m_gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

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

		// called by the host when the component joins its object (built-in components keep their state here)
		internal virtual void OnAttach() { }
		internal virtual void OnDetach() { }
		// called by the host when the component wakes with its object, before any script's Start
		internal virtual void OnAwake() { }
		// built-in components that move by themselves (animation, audio, navigation) advance here once a frame
		internal virtual void EngineTick(float dt) { }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				World.EnabledChanged(this);
			}
		}
		// as in Unity, switching itself off or on during its own Awake calls no OnDisable/OnEnable (Awake's end decides)
		[NonSerialized] internal bool m_inAwake;
		internal bool IsLive { get { return !m_destroyed && m_awoken && m_gameObject != null && m_gameObject.activeInHierarchy; } }
		public bool isActiveAndEnabled { get { return m_enabled && IsLive; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_started;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = World.FindMethod(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object r = m.GetParameters().Length == 1 ? m.Invoke(this, new object[] { value }) : m.Invoke(this, null);
			return World.StartCoroutine(this, r as IEnumerator, methodName);
		}
		public void StopCoroutine(string methodName) { World.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { World.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { World.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { World.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { World.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { World.CancelInvoke(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}

// Stand-in for the Unity engine (UnityEngine.Object and the attributes the scripts use): a plain host that lets the scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_nextId = 1;
		[NonSerialized] internal int m_id = s_nextId++;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_destroyPending;
		[NonSerialized] string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID() { return m_id; }
		internal Object CloneObject() { return (Object)MemberwiseClone(); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o)
		{
			if (o == null) return IsNull(this);
			return o is Object && this == (Object)o;
		}
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			World.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			World.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object Instantiate(Object original) { return World.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null, null); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in World.FindObjects(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// as in Unity, the array is of the type asked for
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = World.FindObjects(type);
			var array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return World.FindObjects(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		/// <summary>
		/// the menu name is dropped here, while Unity's attribute keeps it in its componentMenu
		/// property
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }
}

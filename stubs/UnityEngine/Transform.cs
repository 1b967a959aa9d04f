// Stand-in for the Unity engine (Transform): a plain host that lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public sealed class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			var before = World.ActiveSnapshot(this);
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			World.ApplyActiveChanges(before);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}
		/// <summary>
		/// An index outside the children throws the list's ArgumentOutOfRangeException in this
		/// stub, unlike Unity, which throws a UnityException saying the transform child is out of
		/// bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }
		public Transform Find(string name)
		{
			string[] parts = name.Split('/');
			Transform t = this;
			foreach (string part in parts)
			{
				Transform found = null;
				foreach (Transform c in t.m_children)
					if (!c.m_destroyed && c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		// this transform and every descendant, depth first
		internal List<Transform> Walk()
		{
			var list = new List<Transform>();
			Collect(list);
			return list;
		}
		void Collect(List<Transform> list)
		{
			list.Add(this);
			foreach (Transform c in m_children) c.Collect(list);
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		// the old radian form
		public void RotateAroundLocal(Vector3 axis, float angle) { Rotate(axis, angle * Mathf.Rad2Deg, Space.Self); }
	}
}

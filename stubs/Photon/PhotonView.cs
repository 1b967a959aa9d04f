// Stand-in for Photon PUN (classic), the multiplayer game server and its client library: PhotonView and the types around it
// (PhotonViewID, PhotonTargets, PhotonMessageInfo, PhotonStream, Photon.MonoBehaviour), offline in one process.
// Every view gets a fresh id when it wakes (or when PhotonNetwork.Instantiate makes it). An RPC that reaches the local player
// runs the [RPC] methods of that name on the view's object at once; one meant for the other players is kept in
// PhotonNetwork.sent, for the host side that plays them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class PhotonView : MonoBehaviour
{
	static int s_lastId;
	static Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();

	bool m_assigned;
	int m_id;
	PhotonPlayer m_owner;
	object[] m_data;

	public PhotonViewID viewID
	{
		get
		{
			Assign();
			return new PhotonViewID(m_id, m_owner);
		}
	}

	// the player who instantiated the object; none for objects of the scene
	public PhotonPlayer owner
	{
		get
		{
			Assign();
			return m_owner;
		}
	}

	public object[] instantiationData
	{
		get
		{
			Assign();
			return m_data;
		}
	}

	// the owner's objects are his; the master client controls the scene's
	public bool isMine
	{
		get
		{
			Assign();
			return m_owner != null ? m_owner == PhotonNetwork.player : PhotonNetwork.isMasterClient;
		}
	}

	void Awake() { Assign(); }

	void OnDestroy()
	{
		PhotonView v;
		if (s_views.TryGetValue(m_id, out v) && ReferenceEquals(v, this)) s_views.Remove(m_id);
	}

	internal void Assign()
	{
		if (m_assigned) return;
		m_assigned = true;
		m_id = ++s_lastId;
		if (PhotonNetwork.s_spawning)
		{
			m_owner = PhotonNetwork.s_spawnOwner;
			m_data = PhotonNetwork.s_spawnData;
		}
		s_views[m_id] = this;
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	public static PhotonView Find(int viewID)
	{
		PhotonView v;
		return s_views.TryGetValue(viewID, out v) && v != null ? v : null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!CanSend(methodName)) return;
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
			Execute(methodName, parameters ?? new object[0]);
		if (target != PhotonTargets.MasterClient && PhotonNetwork.othersCount > 0)
			PhotonNetwork.sent.Add(new SentRpc(this, methodName, null, parameters));
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!CanSend(methodName)) return;
		if (targetPlayer == null)
		{
			Debug.LogError("RPC \"" + methodName + "\" has no target player.");
			return;
		}
		if (targetPlayer == PhotonNetwork.player) Execute(methodName, parameters ?? new object[0]);
		else PhotonNetwork.sent.Add(new SentRpc(this, methodName, targetPlayer, parameters));
	}

	bool CanSend(string methodName)
	{
		if (PhotonNetwork.room != null) return true;
		Debug.LogError("Cannot send RPC \"" + methodName + "\" outside a room. RPC dropped.");
		return false;
	}

	// runs the method on every script of this object that has it, as a message from the local player
	void Execute(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			MethodInfo m = FindRpc(mb.GetType(), methodName, parameters);
			if (m == null) continue;
			found = true;
			object[] args = parameters;
			if (m.GetParameters().Length > parameters.Length)
			{
				args = new object[parameters.Length + 1];
				parameters.CopyTo(args, 0);
				args[parameters.Length] = new PhotonMessageInfo(PhotonNetwork.player, this);
			}
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				continue;
			}
			var routine = result as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + m_id + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes these parameters.");
	}

	static MethodInfo FindRpc(Type type, string methodName, object[] parameters)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodName && m.IsDefined(typeof(RPC), true) && Takes(m.GetParameters(), parameters)) return m;
		return null;
	}

	static bool Takes(ParameterInfo[] ps, object[] args)
	{
		int n = ps.Length;
		if (n == args.Length + 1 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo)) n--;
		else if (n != args.Length) return false;
		for (int i = 0; i < n; i++)
		{
			Type p = ps[i].ParameterType;
			if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}
}

// an RPC that went to the other players (target null) or to one of them
internal class SentRpc
{
	internal SentRpc(PhotonView view, string methodName, PhotonPlayer target, object[] parameters)
	{
		this.view = view;
		this.methodName = methodName;
		this.target = target;
		this.parameters = parameters;
	}

	internal readonly PhotonView view;
	internal readonly string methodName;
	internal readonly PhotonPlayer target;
	internal readonly object[] parameters;
}

public class PhotonViewID
{
	public PhotonViewID(int id, PhotonPlayer owner)
	{
		ID = id;
		this.owner = owner;
	}

	public int ID { get; private set; }
	public PhotonPlayer owner { get; private set; }
}

public class PhotonMessageInfo
{
	public PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
	{
		this.sender = sender;
		photonView = view;
	}

	public PhotonPlayer sender { get; private set; }
	public PhotonView photonView { get; private set; }
}

// what OnPhotonSerializeView writes to or reads from; offline no view is serialized, so only a caller's own stream exists
public class PhotonStream
{
	Queue<object> m_data;

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		m_data = new Queue<object>(incomingData ?? new object[0]);
	}

	public bool isWriting { get; private set; }
	public void SendNext(object obj) { m_data.Enqueue(obj); }
	public object ReceiveNext() { return m_data.Dequeue(); }
}

namespace Photon
{
	// a script with a shortcut to the PhotonView of its object
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}

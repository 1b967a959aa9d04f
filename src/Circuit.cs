/*
 * Holds an on/off state for a set of nodes and broadcasts each change. Start loads the state from
 * startActive without raising anything, then pairs each entry in nodes, which hooks that node's
 * Toggle to the SwitchC event. Toggle flips the state, raises SwitchC, then sends
 * OnCircuitTurnedOn or OnCircuitTurnedOff to nodes and to otherNodes; otherNodes receive only that
 * message.
 */
using UnityEngine;
using System.Collections.Generic;

public class Circuit : MonoBehaviour
{
	public string label;
	public bool startActive = false; // turn on at startup
		
	private bool on = false;    //defaults to off at startup

	public List<CircuitNode> nodes = new List<CircuitNode>();
	public List<GameObject> otherNodes = new List<GameObject>();
	
	#region Getters

	public bool IsOn { get { return on; } }

	#endregion

	/// <summary>
	/// The state flips before SwitchC fires, so subscribers that read IsOn already see the new
	/// value; the new state is returned.
	/// </summary>
	public virtual bool Toggle()
	{
		on = !on;
		
		if (SwitchC != null)
			SwitchC();
		
		string toggleMessage = on ? "OnCircuitTurnedOn" : "OnCircuitTurnedOff";
		
		foreach(CircuitNode node in nodes)
		{
			if( Debug.isDebugBuild )
				Debug.Log ("circuit node: " + node.gameObject.name);
			node.gameObject.SendMessage(toggleMessage, SendMessageOptions.DontRequireReceiver );
		}
		foreach(GameObject node in otherNodes)
		{
			if( Debug.isDebugBuild )
				Debug.Log ("other node: " + node.name);
			node.SendMessage(toggleMessage, SendMessageOptions.DontRequireReceiver );
		}
		return on;
	}


	#region Event Handlers

	public event SwitchHandler SwitchC;

	#endregion

	void Awake()
	{
		if (label == null) label = "defalut circuit name";
	}

	void Start()
	{
		// The state must be set before pairing, because PairNode refreshes each node's appearance
		// from this circuit's IsOn.
		on = startActive;

		foreach (CircuitNode node in nodes)
			node.PairNode(this, true);
	}
}

using UnityEngine;

public class Device : CircuitNode
{
	protected virtual void Awake()
	{
		type = NodeType.Device;
	}
	
	private void Reset()
	{
		stateOn = Color.blue;
		stateOff = Color.gray;
	}

	public override void Toggle()
	{
		this.Trigger(circuit.IsOn);	//override in derived classes
		base.Toggle();
	}

	/*
	 * Specific game object behaviors should be defined here. 
	 */
	protected virtual void Trigger(bool state) {}
}

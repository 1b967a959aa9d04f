using UnityEngine;

public delegate void SwitchGroupHandler(bool on);

public class SwitchGroup : CircuitNode 
{
	public event SwitchGroupHandler SwitchG;

	//contains a specific set of switches that all must be on / off to change the circuit state
	private Switch[] switches;
	
	private bool allActive = false;

	new void Awake() {
		type = NodeType.SwitchGroup;
	}

	public override void PairNode(Circuit circuit, bool state)
	{
		base.PairNode(circuit, state);

		switches = this.GetComponentsInChildren<Switch>();
		foreach(Switch s in switches)
			s.PairSwitch(this, circuit, true);
	}
	

	public void Notify(Switch s)
	{
		allActive = true;
		
		foreach(Switch groupSwitch in switches)
		{
			if(!groupSwitch.IsOn) allActive = false;
		}
		
		if(allActive)
		{
			circuit.Toggle();
			if(SwitchG != null) SwitchG(allActive);
		}
	}
}

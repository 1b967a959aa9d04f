/*
 * Abstract base for circuit parts. PairNode attaches or detaches a node, caching any child Light
 * and AudioSource and adding or removing Toggle on the circuit's SwitchC event. Each toggle then
 * recolors the renderer and light from stateOn or stateOff.
 */
using UnityEngine;

public abstract class CircuitNode : MonoBehaviour
{
	//Inspector
	public bool overrideMaterialColors;
	public Color stateOff, stateOn;

	public enum NodeType { Switch, SwitchGroup, Device };

	protected NodeType type;
	protected Circuit circuit;
	protected Light stateLight;
	protected AudioSource stateAudio;

	#region Getters
	public NodeType Type { get { return type; } }
	/// <summary>
	/// A node with no circuit counts as on.
	/// </summary>
	public virtual bool IsOn { get { return (circuit != null) ? circuit.IsOn : true; } }
	#endregion

	public virtual void PairNode(Circuit circuit, bool state)
	{
		stateLight = this.GetComponentInChildren<Light>();
		stateAudio = this.GetComponentInChildren<AudioSource>();

		if (state)
		{
			this.circuit = circuit;
			// Each pairing with true adds one more subscription, so pairing twice makes Toggle run
			// twice per circuit toggle.
			circuit.SwitchC += new SwitchHandler(Toggle);
		}
		else
		{
			this.circuit = null;
			// A new delegate for the same target and method compares equal, so this removes the
			// earlier subscription.
			circuit.SwitchC -= new SwitchHandler(Toggle);
		}

		UpdateAppearance();
	}


	/*
	 * Each CircuitNode overrides this to specify a default behavior on circuit toggle.
	 */
	public virtual void Toggle()
	{
		UpdateAppearance();
	}

	protected virtual void UpdateAppearance()
	{
		Color c = IsOn ? stateOn : stateOff;
		
		if(renderer) renderer.material.color = c;
		if(stateLight) stateLight.color = c;
	}
}

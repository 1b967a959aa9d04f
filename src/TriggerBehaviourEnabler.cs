/*
 * When any collider enters this trigger, the listed behaviours are enabled or disabled according
 * to direction. Afterwards it can turn off its own collider and its siblings' colliders, so the
 * group fires once. Reset makes the collider a trigger on the Player layer, and selected gizmos
 * draw lines to the targets.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
public class TriggerBehaviourEnabler : MonoBehaviour
{
	public Behaviour[] behaviours;
	public TriggerBehaviourEnabler[] siblings;
	public bool direction = true;
	public bool disableAfterUse = true;
	
	void Reset()
	{
		collider.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("Player");
	}
	
	void OnTriggerEnter(Collider collider)
	{
		foreach(Behaviour behaviour in behaviours)
		{
			// Null entries and behaviours on inactive objects are skipped.
			if(behaviour != null && behaviour.gameObject != null && behaviour.gameObject.activeSelf)
				behaviour.enabled = direction;
		}
		
		if(disableAfterUse)
		{
			// The siblings' colliders are switched off here as well, so neighbouring triggers
			// cannot fire again either.
			gameObject.collider.enabled = false;
			
			foreach(TriggerBehaviourEnabler sibling in siblings)
			{
				sibling.collider.enabled = false;
			}
		}
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		foreach(Behaviour behaviour in behaviours)
		{
			if(behaviour != null)
				Gizmos.DrawLine(transform.position, behaviour.gameObject.transform.position);
		}
		
		Gizmos.color = Color.magenta;
		foreach(TriggerBehaviourEnabler sibling in siblings)
		{
			if(sibling != null) {
				Gizmos.DrawLine(transform.position, sibling.transform.position);
				Gizmos.DrawSphere(sibling.transform.position, 0.5f);
			}
		}
	}
}

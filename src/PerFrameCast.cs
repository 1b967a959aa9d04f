/*
 * Base for components that cast from this transform each frame and keep the latest hit for
 * callers. Awake inverts layersToIgnore, so the cast hits all other layers.
 */
using UnityEngine;

public abstract class PerFrameCast : MonoBehaviour {
  protected RaycastHit hitInfo;
  protected Transform tr;
  protected int layerMask;
	public LayerMask layersToIgnore;
	
	void Awake () {
    tr = transform;
		layerMask = ~layersToIgnore.value;
	}
	
	public int LayerMask {
		get { return layerMask; }
	}
	
	public RaycastHit GetHitInfo () {
		return hitInfo;
	}
}

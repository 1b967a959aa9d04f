// Stand-in for Mixamo's RootMotionComputer (root motion for legacy animation): a small working replacement. A walk moves the
// skeleton's root bone (pelvis) forward; the computer takes that travel off the bone, so the mesh stays over the character,
// and with applyMotion moves the character along its forward axis by it. A caller that manages it externally initializes
// it and calls ComputeRootMotion itself (after the animation, in LateUpdate); otherwise it does both by itself.
using UnityEngine;

public enum RootMotionComputationMode
{
	// the travel along the character's forward (z) axis only
	ZTranslation
}

public class RootMotionComputer : MonoBehaviour
{
	// the skeleton's root bone that the clips move; with none there is no motion to compute
	public Transform pelvis;
	public bool applyMotion = true;
	public bool isManagedExternally = false;
	public RootMotionComputationMode computationMode = RootMotionComputationMode.ZTranslation;

	// the bone's place along z when the computer was initialized
	float restZ;

	void Start()
	{
		if (!isManagedExternally)
		{
			Initialize();
		}
	}

	void LateUpdate()
	{
		if (!isManagedExternally)
		{
			ComputeRootMotion();
		}
	}

	public void Initialize()
	{
		if (pelvis != null)
		{
			restZ = pelvis.localPosition.z;
		}
	}

	// the bone's travel along z since the last computation goes back to its rest place, and to the character if applied
	public void ComputeRootMotion()
	{
		if (pelvis == null)
		{
			return;
		}
		Vector3 pose = pelvis.localPosition;
		float travel = pose.z - restZ;
		pelvis.localPosition = new Vector3(pose.x, pose.y, restZ);
		if (applyMotion && travel != 0f)
		{
			Transform space = pelvis.parent != null ? pelvis.parent : pelvis;
			Vector3 move = space.TransformPoint(0f, 0f, travel) - space.TransformPoint(Vector3.zero);
			transform.position += transform.forward * Vector3.Dot(move, transform.forward);
		}
	}
}

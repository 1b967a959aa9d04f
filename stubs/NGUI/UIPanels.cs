// Stands in for NGUI 2.x (UICamera, UIPanel, UIPanelAlpha, UIDraggablePanel): a small working replacement with
// nothing drawn. Touches are not read here: the messages UICamera would send (OnClick, OnPress) are sent to the
// widgets' objects directly.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
}

public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mStart;
	bool mHasStart;

	void Awake()
	{
		Remember();
	}

	// puts the scrolled content back where it started
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStart;
	}

	void Remember()
	{
		if (mHasStart) return;
		mStart = transform.localPosition;
		mHasStart = true;
	}
}

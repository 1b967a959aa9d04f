// Stands in for NGUI 2.x (controls: UIButton, UICheckbox, UISlider): a small working replacement. Touches reach the
// controls as the messages NGUI's UICamera sends (OnClick, OnPress); changes are told to the control's own object.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mEnabled = true;

	// a disabled button takes no touches: its collider is switched with it
	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = collider;
			if (c != null) c.enabled = value;
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	[SerializeField] bool mChecked;

	// sends "OnActivate"(bool) when the state changes
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			Notify();
		}
	}

	// the receivers learn the starting state
	void Start()
	{
		Notify();
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Notify()
	{
		SendMessage("OnActivate", mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue;

	// 0..1; sends "OnSliderChange"(float) when the value changes
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			Notify();
		}
	}

	// the receivers learn the starting value
	void Start()
	{
		Notify();
	}

	void Notify()
	{
		SendMessage("OnSliderChange", mValue, SendMessageOptions.DontRequireReceiver);
	}
}

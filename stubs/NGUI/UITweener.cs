// Stands in for NGUI 2.x (UITweener, TweenColor): a small working replacement. A tween advances its factor from 0 to 1
// over duration seconds of frame time and hands it to OnUpdate; a Once tween switches itself off when it ends.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;

	float mTime;

	protected virtual void OnEnable()
	{
	}

	// back to the start
	public void Reset()
	{
		mTime = 0f;
	}

	void Update()
	{
		mTime += (duration > 0f) ? Time.deltaTime / duration : 1f;

		if (style == Style.Once)
		{
			if (mTime >= 1f)
			{
				mTime = 1f;
				OnUpdate(1f, true);
				enabled = false;
				return;
			}
		}
		else if (style == Style.Loop)
		{
			mTime -= Mathf.Floor(mTime);
		}
		else
		{
			mTime -= 2f * Mathf.Floor(mTime * 0.5f);
			if (mTime > 1f)
			{
				OnUpdate(2f - mTime, false);
				return;
			}
		}
		OnUpdate(mTime, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

// tweens the colour of the widget on its object
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}

// Stand-in for the NGUI widget library (not NGUI's code): grid layout, drag, spring and tweens moving transforms.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	/// <summary>
	/// Places active children along one row; NGUI's UIGrid can also wrap them into rows with
	/// maxPerLine and cellHeight.
	/// </summary>
	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.active)
			{
				t.localPosition = new Vector3(n++ * cellWidth, 0f, t.localPosition.z);
			}
		}
	}
}

public class UIDragObject : MonoBehaviour
{
	public void ForceRefresh()
	{
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 p = Vector3.Lerp(transform.localPosition, target, Mathf.Clamp01(strength * Time.deltaTime));
		Vector3 d = p - target;
		if (d.x * d.x + d.y * d.y + d.z * d.z < 0.25f)
		{
			p = target;
			enabled = false;
		}
		transform.localPosition = p;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public Method method;
	public float duration = 1f;
	float factor;
	bool forward = true;

	public void Reset()
	{
		factor = forward ? 0f : 1f;
	}

	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor = Mathf.Clamp01(forward ? factor + step : factor - step);
		float f = factor;
		OnUpdate(method switch
		{
			Method.EaseIn => f * f,
			Method.EaseOut => f * (2f - f),
			Method.EaseInOut => f * f * (3f - 2f * f),
			_ => f
		});
		if (factor == (forward ? 1f : 0f))
		{
			enabled = false;
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

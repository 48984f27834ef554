// Stand-in for the UI tweener asset scripts UITweener and TweenPosition: a component that moves its
// object's local position from one point to another over a duration in game time, after a delay.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn }
	public enum Style { Once }

	public float duration;
	public float delay;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	protected float elapsed;
	protected bool running;

	/// <summary>Sets the easing, the style and the delay before the tween moves.</summary>
	public void Customize(Method method, Style style, float delay)
	{
		this.method = method;
		this.style = style;
		this.delay = delay;
	}

	protected void Restart(float duration)
	{
		this.duration = duration;
		delay = 0;
		elapsed = 0;
		running = true;
		Sample(0);
	}

	protected void Update()
	{
		if (!running)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float t = duration > 0 ? (elapsed - delay) / duration : 1;
		if (t < 0)
		{
			return;
		}
		if (t >= 1)
		{
			t = 1;
			running = false;
		}
		Sample(method == Method.EaseIn ? t * t : t);
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	static TweenPosition Get(GameObject go)
	{
		TweenPosition tween = go.GetComponent<TweenPosition>();
		return tween != null ? tween : go.AddComponent<TweenPosition>();
	}

	/// <summary>Moves the object from where it is to pos.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Get(go);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.Restart(duration);
		return tween;
	}

	/// <summary>Moves the object from pos to where it is now; it starts at pos.</summary>
	public static TweenPosition From(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Get(go);
		tween.from = pos;
		tween.to = go.transform.localPosition;
		tween.Restart(duration);
		return tween;
	}
}

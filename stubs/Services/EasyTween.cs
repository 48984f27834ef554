// Stand-in for the EasyTween UI animation asset script: an object that is opened or closed, and
// tweens its (Rect)Transform's scale between closed (zero) and opened (one) in game time.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
	bool opened;
	float duration = 0.5f;
	float elapsed;
	bool running;
	Vector3 fromScale;
	Vector3 toScale;

	public bool IsObjectOpened()
	{
		return opened;
	}

	/// <summary>Sets the state without animation: the object takes that state's scale at once.</summary>
	public void ChangeSetState(bool opened)
	{
		this.opened = opened;
		running = false;
		transform.localScale = opened ? Vector3.one : Vector3.zero;
	}

	public void SetAnimatioDuration(float duration)
	{
		this.duration = duration;
	}

	/// <summary>Opens a closed object (activating it) or closes an opened one, over the duration.</summary>
	public void OpenCloseObjectAnimation()
	{
		if (opened)
		{
			fromScale = transform.localScale;
			toScale = Vector3.zero;
		}
		else
		{
			gameObject.SetActive(true);
			fromScale = Vector3.zero;
			toScale = Vector3.one;
		}
		opened = !opened;
		elapsed = 0;
		running = true;
		transform.localScale = fromScale;
		if (duration <= 0)
		{
			Finish();
		}
	}

	void Update()
	{
		if (!running)
		{
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= duration)
		{
			Finish();
			return;
		}
		transform.localScale = Vector3.Lerp(fromScale, toScale, elapsed / duration);
	}

	void Finish()
	{
		running = false;
		transform.localScale = toScale;
	}
}

/*
 * Shows and hides a UI panel by running registered child tweens, and blocks input on its
 * CanvasGroup while they play. Callers register intro and outro targets by child path. OpenPanel
 * or ClosePanel then starts one coroutine per target, plus another that waits for the latest
 * target to end before restoring raycasts or deactivating the object. Start sets the initial state
 * only if neither OpenPanel nor ClosePanel changed it first. Static helpers find a panel by name
 * under any canvas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 

[RequireComponent (typeof (CanvasGroup))]
public class ElvevoPanel : MonoBehaviour {

	public enum Status { Opened, Closed };

	[SerializeField] public bool activeAtStart;

	/// <summary>
	/// Set once the panel has been opened or closed, so Start does not override a state chosen
	/// before it ran.
	/// </summary>
	private bool forced = false;
	public ElvevoPanel.Status currentStatus = Status.Closed;
	private CanvasGroup canvasGroup;


	/// <summary>
	/// Keyed by child path, so registering the same path twice keeps only the last delay and
	/// duration.
	/// </summary>
	private Dictionary<string, TweenTarget> intro = new Dictionary<string, TweenTarget>();
	private Dictionary<string, TweenTarget> outro = new Dictionary<string, TweenTarget>();
	

	public static void OpenPanel(string panelName) {
		ElvevoPanel panel = GetPanel<ElvevoPanel>(panelName);
		panel.OpenPanel();
	}


	public static void ClosePanel(string panelName) {
		ElvevoPanel panel = GetPanel<ElvevoPanel>(panelName);
		panel.ClosePanel();
	}

	/// <summary>
	/// Returns the component from the first canvas, in FindObjectsOfType order, that has a
	/// descendant at panelName. When none matches it returns default(T), which is null for
	/// reference types.
	/// </summary>
	public static T GetPanel<T>(string panelName) {
		Canvas[] canvasse = GameObject.FindObjectsOfType<Canvas>();
		for (int i = 0 ; i < canvasse.Length ; i++) {
			Transform panel = canvasse[i].transform.Find(panelName);
			if (panel != null) {
				return panel.GetComponent<T>();
			}
		}

		return default(T);
	}

	public static GameObject GetGameObject(string panelName) {
		Canvas[] canvasse = GameObject.FindObjectsOfType<Canvas>();
		for (int i = 0 ; i < canvasse.Length ; i++) {
			Transform panel = canvasse[i].transform.Find(panelName);
			if (panel != null) {
				return panel.gameObject;
			}
		}

		return null;
	}

	void Start () {

		this.canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		

		if (this.forced) {
			return;
		}

		if (this.activeAtStart) {
			OpenPanel();
		}
		else {
			this.gameObject.SetActive(false);
		}

		this.forced = true;

		return;
	}
	

	public void OpenPanel () {

		if (this.currentStatus == Status.Opened) {
			return;
		}
	
		this.forced = true;
		this.gameObject.SetActive(true);

		if (this.canvasGroup == null) {
			this.canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		}

		// Input stays blocked until ActivatePanel fires after the longest intro; for example,
		// targets ending at 0.7 and 0.6 seconds unblock at 0.7.
		this.canvasGroup.blocksRaycasts = false;

		foreach (KeyValuePair <string, TweenTarget> item in this.intro) {
			StartCoroutine(PlayAnimation(item.Value));
		}

		float activeTime = GetMaxIntroDuration();
		StartCoroutine(ActivatePanel(activeTime));

		this.currentStatus = Status.Opened;

		this.SendMessage("OnPanelOpend", null, SendMessageOptions.DontRequireReceiver);
	}

	IEnumerator ActivatePanel(float delay) {
		yield return new WaitForSeconds(delay);

		this.canvasGroup.blocksRaycasts = true;
	}

	public void ClosePanel () {
		if (this.currentStatus == Status.Closed) {
			return;
		}

		this.forced = true;


		if (this.canvasGroup == null) {
			this.canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		}

		this.canvasGroup.blocksRaycasts = false;
		
		foreach (KeyValuePair <string, TweenTarget> item in this.outro) {
			StartCoroutine(PlayAnimation(item.Value));
		}

		float deActiveTime = GetMaxOutroDuration();
		StartCoroutine(DeactivatePanel(deActiveTime));

		this.currentStatus = Status.Closed;

		this.SendMessage("OnPanelClosed", null, SendMessageOptions.DontRequireReceiver);
	}

	IEnumerator DeactivatePanel(float delay) {
		yield return new WaitForSeconds(delay);

		// A panel opened again meanwhile stays shown.
		if (this.currentStatus == Status.Closed) {
			this.gameObject.SetActive(false);
		}
	}


	float GetMaxOutroDuration() {

		float endTime = 0;


		foreach (KeyValuePair <string, TweenTarget> item in this.outro) {
			// End time is delay plus duration, and the largest wins; an empty map gives 0.
			// Example: targets (0.2, 0.5) and (0, 0.6) give 0.7.
			float delayEnd = item.Value.duration + item.Value.delay;
			if (endTime < delayEnd) {
				endTime = delayEnd;
			}
		}

		return endTime;
	}

	float GetMaxIntroDuration() {

		float endTime = 0;


		foreach (KeyValuePair <string, TweenTarget> item in this.intro) {
			float delayEnd = item.Value.duration + item.Value.delay;
			if (endTime < delayEnd) {
				endTime = delayEnd;
			}
		}

		return endTime;
	}


	IEnumerator PlayAnimation(TweenTarget tweenTargt) {

		// The path is resolved relative to this panel, and the child found there is expected to
		// carry an EasyTween.
		Transform compTransf = transform.Find(tweenTargt.path);
		EasyTween tween = compTransf.GetComponent<EasyTween>();

		// Passes the tween its own IsObjectOpened result before waiting out the target's delay,
		// then sets the duration and triggers OpenCloseObjectAnimation.
		tween.ChangeSetState(tween.IsObjectOpened());
		
		yield return new WaitForSeconds(tweenTargt.delay);

		tween.SetAnimatioDuration(tweenTargt.duration);
		tween.OpenCloseObjectAnimation();

		yield break;
	}


	public void RegisterIntroTweenTarget(string path, float delay, float duration) {
		this.intro[path] = new TweenTarget(path, delay, duration); 
	}

	public void RegisterOutroTweenTarget(string path, float delay, float duration) {
		this.outro[path] = new TweenTarget(path, delay, duration); 
	}


}


class TweenTarget {
	public string path;
	public float delay;
	public float duration;

	public TweenTarget(string path, float delay, float duration) {
		this.path = path;
		this.delay = delay;
		this.duration = duration;
	}
}

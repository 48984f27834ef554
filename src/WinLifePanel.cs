/*
 * Reward popup that shows the number of lives gained. Each time it opens, it closes itself after
 * 1.3 seconds through a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class WinLifePanel : UIBase {

	// Use this for initialization

	void Awake() {
		ElvevoPanel elvevoPanel = GetComponent<ElvevoPanel>();
		elvevoPanel.RegisterIntroTweenTarget("container",.1f,0.2f);
		elvevoPanel.RegisterOutroTweenTarget("container",0.1f,0.4f);
	}

	void Start () {
		GetChildComponent<Text> ("container/lifeField").text = "+" + GameStatic.LIVES_TO_WIN;
	}


	void OnPanelOpend() {
		StartCoroutine (PrepareToClose ());
	}

	IEnumerator PrepareToClose() {
		yield return new WaitForSeconds (1.3f);
		ElvevoPanel.ClosePanel (this.gameObject.name);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

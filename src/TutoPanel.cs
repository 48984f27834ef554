using UnityEngine;

/// <summary>
/// Tutorial panel that only registers its intro and outro tweens.
/// </summary>
public class TutoPanel : UIBase {
	
	// Use this for initialization
	void Awake() {
		ElvevoPanel elvevoPanel = GetComponent<ElvevoPanel>();
		elvevoPanel.RegisterIntroTweenTarget("snapTutoContainer/tutoContainer",0f,0.4f);
		elvevoPanel.RegisterOutroTweenTarget("snapTutoContainer/tutoContainer",0.1f, 0.8f);
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

/*
 * Escape toggles a quit confirmation popup: its yes button quits the application and its no button
 * hides it. Awake hides the popup, so it starts closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitPanel : UIBase {
	private GameObject quitContentPanel;
	private bool isPopupOpen = false;

	void Awake() {
		quitContentPanel = transform.Find ("quitContentPanel").gameObject;
		GetChildComponent<Button> ("quitContentPanel/btnYes").onClick.AddListener (OnClickYes);
		GetChildComponent<Button> ("quitContentPanel/btnNo").onClick.AddListener (OnClickNo);
		
		quitContentPanel.SetActive (false);
	}

	void OnClickYes() {
		Application.Quit ();
	}

	void OnClickNo() {
		SoundManager.PlayClick ();
		// Resetting the flag keeps it matching the hidden popup, so the next Escape opens it
		// again.
		isPopupOpen = false;
		quitContentPanel.SetActive (false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			isPopupOpen = !isPopupOpen;

			if (isPopupOpen) {
				quitContentPanel.SetActive (true);
			} else {
				quitContentPanel.SetActive (false);
			}
		}
	}
}

/*
 * Balloon shop: BuildBalloonList fills a grid with one button per balloon from
 * GameStatic.balloonManager and remembers the one in use. Picking a locked balloon starts its
 * purchase. Picking an unlocked one moves the in-use mark, saves the choice, tells GameManager and
 * closes the panel. The banner ad is hidden while the panel is open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class StorePanel : UIBase {
	private BalloonButton selectedBalloonButton;

	// Use this for initialization
	void Start () {
		BuildBalloonList ();

		Button backBtn = GetChildComponent<Button> ("btnBack");
		backBtn.onClick.AddListener (OnClickBack);
		transform.Find ("btnRestore").gameObject.SetActive (false);
	}

	void OnClickRestore() {
		Debug.Log ("click restore");
		ElvevoPanel.OpenPanel ("LoadingPanel");
		InAppPurchase.Restore ();
		StartCoroutine (ReloadBalloons ());
	}

	IEnumerator ReloadBalloons() {
		Debug.Log ("restoring...");
		// The list is rebuilt after a fixed three-second wait rather than on a restore callback.
		yield return new WaitForSeconds (3);
		BuildBalloonList ();
		ElvevoPanel.ClosePanel ("LoadingPanel");
		Debug.Log ("restored");
	}

	public void OnPanelOpend() {
		HeyzapInitializer.HideBanner ();
	}

	public void OnPanelClosed() {
		HeyzapInitializer.ShowBanner ();
	}

	void OnClickBack() {
		ElvevoPanel.ClosePanel ("StorePanel");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void BuildBalloonList() {
		GridLayoutGroup grid = GetChildComponent<GridLayoutGroup>("balloonMask/balloonGrid");

		// Old buttons are destroyed so a rebuild does not duplicate entries; Destroy takes effect
		// at the end of the frame.
		foreach (Transform node in grid.transform) {
			Destroy(node.gameObject);
		}
		
		int balloonCount = GameStatic.balloonManager.GetTotalBalloonCount ();
		
		for (int i = 0; i < balloonCount; i++) {
			BalloonData data = GameStatic.balloonManager.GetBalloonDataAt (i);
			GameObject balloon = Instantiate (Resources.Load ("UI/BalloonButton", typeof(GameObject))) as GameObject;
			balloon.transform.parent = grid.transform;
			balloon.transform.localScale = Vector3.one;
			BalloonButton balloonButton = balloon.GetComponent<BalloonButton> ();
			balloonButton.SetBalloonData(data);

			if (balloonButton.GetCurrentStatus() == BalloonButton.ButtonStatus.Using) {
				selectedBalloonButton = balloonButton;
			}

			// balloon is declared inside the loop, so each delegate captures its own button.
			balloon.GetComponent<Button>().onClick.AddListener (delegate {
				OnSelectBalloon (balloon);		
			});
		}
	}

	void OnSelectBalloon(GameObject source) {
		BalloonButton button = source.GetComponent<BalloonButton> ();
		BalloonData data = button.GetBalloonData ();

		if (data.isLocked ()) {
			data.Purchase( (bool success) => {
				if (success) {
					AchievmentManager.UnlockBalloonCollection(GameStatic.balloonManager.GetTotalUnlockedBalloonCount());
					// Selection runs again after a successful purchase so that the newly bought
					// balloon is equipped.
					OnSelectBalloon(source);
				}
			});
		}
		else {
			SoundManager.PlayClick();
			// This needs BuildBalloonList to have found a button with Using status; that old
			// button goes back to unlocked.
			selectedBalloonButton.SetAsUnlocked();
			button.SetAsUsing();
			selectedBalloonButton = button;
			GameStatic.lastPlayedBallon.SetValue(data.name);

			GameObject.Find("GameManager").GetComponent<GameManager>().SetBalloon(data.name);
			OnClickBack();
		}
	}
}

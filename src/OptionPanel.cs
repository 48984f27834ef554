/*
 * Wires the options popup: close, logo and rate links, restore purchases, the no-ads purchase and
 * a sound toggle. The no-ads button is hidden whenever that purchase is known, both at start and
 * after a successful purchase. The grid layout is then recomputed so the remaining buttons close
 * the gap.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;


public class OptionPanel : UIBase {
	
	// Use this for initialization
	
	void Awake() {
		ElvevoPanel elvevoPanel = GetComponent<ElvevoPanel>();
		elvevoPanel.RegisterIntroTweenTarget("popup",0f,0.2f);
		elvevoPanel.RegisterOutroTweenTarget("popup",0f,0.2f);
	}

	void Start () {
		Button btnClose = GetChildComponent<Button> ("popup/btnClose");
		btnClose.onClick.AddListener (OnClickClose);
		Button btnLogo = GetChildComponent<Button> ("popup/logo");
		btnLogo.onClick.AddListener (OnClickLogo);

		GetChildComponent<Button>("popup/grid/btnRestorePurchase").onClick.AddListener(OnClickRestore);
		GetChildComponent<Button>("popup/grid/btnNoAds").onClick.AddListener(OnClickNoAds);
		GetChildComponent<Button>("popup/grid/btnRate").onClick.AddListener(OnClickRate);

		if (GameStatic.noAdsPurchase.IsPurchased())  {
			transform.Find("popup/grid/btnNoAds").gameObject.SetActive(false);
			GetChildComponent<HorizontalLayoutGroup>("popup/grid").CalculateLayoutInputHorizontal();
		}

		Toggle checkbox = GetChildComponent<Toggle> ("popup/grid/btnSound");
		if (SoundManager.IsUsingSound()) {
		}
		else {
			checkbox.isOn = false;
		}
		// The listener is added after isOn is set, so setting the initial state does not call
		// SwitchUseSound.
		checkbox.onValueChanged.AddListener(OnSoundChange);
	}

	void OnClickLogo() {
		Application.OpenURL ("http://www.elvevo-studio.example/");
	}
	
	void OnClickRate() {
		Application.OpenURL (GameStatic.storePageURL);
	}

	void OnSoundChange(bool soundStatus) {
		// The new value is ignored and the setting just flips, so this relies on the toggle
		// matching the setting from Start onward.
		SoundManager.SwitchUseSound();
	}
	
	void OnClickClose() {
		SoundManager.PlayClick ();
		ElvevoPanel.ClosePanel ("OptionPanel");
	}

	void OnClickRestore() {
		SoundManager.PlayClick ();
		InAppPurchase.Restore ();
	}

	void OnClickNoAds() {
		SoundManager.PlayClick ();
		ElvevoPanel.OpenPanel ("LoadingPanel");

		GameStatic.noAdsPurchase.Purchase ((bool success) => {
			// The loading panel closes whether or not the purchase succeeded.
			ElvevoPanel.ClosePanel ("LoadingPanel");

			if (success) {
				Heyzap.HZBannerAd.Hide();
				transform.Find("popup/grid/btnNoAds").gameObject.SetActive(false);
				GetChildComponent<HorizontalLayoutGroup>("popup/grid").CalculateLayoutInputHorizontal();
			}
		});


	}

	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Handles running out of lives: LoseLife decrements the count and, once it reaches zero or below,
 * stores server time plus WAIT_FOR_LIVES minutes as a string. IsOpenable reads that string to
 * decide whether the panel should show. If the wait is still running it schedules a reminder
 * notification; if the wait has passed it refills lives instead. While open, the panel counts down
 * to the stored time and refills lives when it arrives, unless a rewarded video is playing. A
 * completed video refills them at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class NoLifePanel : UIBase {
	private Text countdownField;
	private DateTime timeToOpen;
	private bool isWatchingVideo = false;

	public static void LoseLife() {
		GameStatic.livesCount.Inc (-1);

		if (GameStatic.livesCount.GetValue() <= 0) {
			DateTime nextLife = GameStatic.SERVER_TIME.AddMinutes(GameStatic.WAIT_FOR_LIVES);
			GameStatic.timeToWinLifes.SetValue(nextLife.ToString());
		}
	}

	public static bool IsOpenable() {
		if (GameStatic.timeToWinLifes.GetValue() == string.Empty) {
			return false;
		}
		if (GameStatic.livesCount.GetValue() > 0 ) {
			return false;
		}

		DateTime date;

		if (DateTime.TryParse(GameStatic.timeToWinLifes.GetValue(), out date)) {
			if (date > GameStatic.SERVER_TIME) {
				TimeSpan diff = date.Subtract(GameStatic.SERVER_TIME);
				// The notification fires two seconds after the wait ends: 90.4 seconds left gives
				// 92.4, which the long cast truncates to 92.
				NotificationInitializer.AddNotification("livesNotif", (long)(diff.TotalSeconds + 2), LanguageManager.Instance.GetTextValue("notifLivesTitle"), LanguageManager.Instance.GetTextValue("notifLivesBody").Replace("{livesCount}",GameStatic.LIVES_TO_WIN.ToString()));
				return true;
			}
			else {
				// The wait is already over, so lives are refilled here and the panel stays closed.
				GameStatic.livesCount.SetValue(GameStatic.LIVES_TO_WIN);
				return false;
			}
		}
		else {
			return false;
		}
	}

	void Awake() {
		ElvevoPanel elvevoPanel = GetComponent<ElvevoPanel>();
		elvevoPanel.RegisterIntroTweenTarget("waitContainer",.1f,0.30f);
		elvevoPanel.RegisterOutroTweenTarget("waitContainer",0f,0.1f);
	}
	
	// Use this for initialization
	void Start () {
		countdownField = GetChildComponent<Text>("waitContainer/countdownField");
		GetChildComponent<Button>("waitContainer/btnVideo").onClick.AddListener( OnClickVideo );
	}

	void OnClickVideo() {
		isWatchingVideo = true;
		ElvevoPanel.OpenPanel ("LoadingPanel");

		PLog.Log ("START HZIncentivizedAd");
		Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
		{
			ElvevoPanel.ClosePanel ("LoadingPanel");
			PLog.Log("HZIncentivizedAd state : " + adState);

			if ( "incentivized_result_complete".Equals(adState) ) {
				OnVideoCompleted(true);
			}
			else {
				OnVideoCompleted(false);
			}
		};
		
		Heyzap.HZIncentivizedAd.SetDisplayListener(listener);
		Heyzap.HZIncentivizedAd.Show();
	}

	void OnVideoCompleted(bool success) {
		if (success) {
			ElvevoPanel.ClosePanel(this.gameObject.name);
			ElvevoPanel.OpenPanel("WinLifePanel");

			GameStatic.livesCount.SetValue(GameStatic.LIVES_TO_WIN);
			NotificationInitializer.CancelNotification("livesNotif");
			isWatchingVideo = false;
		}
		else {
			isWatchingVideo = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log (" update no life panel");

		countdownField.text = GetCountdown();

		// Checking for exactly zero lives means a refill that has already happened, such as one
		// from a completed video, is not repeated here.
		if (timeToOpen <= GameStatic.SERVER_TIME && ! isWatchingVideo && GameStatic.livesCount.GetValue() == 0) {
			NotificationInitializer.CancelNotification("livesNotif");
			ElvevoPanel.ClosePanel(this.gameObject.name);
			ElvevoPanel.OpenPanel("WinLifePanel");
			GameStatic.livesCount.SetValue(GameStatic.LIVES_TO_WIN);
		}
	}

	private void OnPanelOpend() {
		// If the parse fails, timeToOpen is set to DateTime.MinValue. That time is already past,
		// so Update refills lives on its next run.
		DateTime.TryParse(GameStatic.timeToWinLifes.GetValue(), out timeToOpen);
		countdownField.text = GetCountdown();
	}

	private string GetCountdown() {
		Debug.Log (timeToOpen + "     " + GameStatic.SERVER_TIME);
		TimeSpan diff = timeToOpen.Subtract(GameStatic.SERVER_TIME);
		// Only the Minutes and Seconds components are shown, each padded to two digits: 4 min 7 s
		// gives 04:07.
		string minuteString = diff.Minutes < 10 ? "0" + diff.Minutes : diff.Minutes.ToString();
		string secondString = diff.Seconds < 10 ? "0" + diff.Seconds : diff.Seconds.ToString();
		return minuteString + ":" + secondString;
	}
}

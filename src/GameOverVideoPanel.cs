/*
 * Shows a game-over screen with the score, the daily best, the jewels left until the next free
 * balloon, and a button that plays a rewarded video ad for 15 jewels. Init fills the labels, wires
 * the buttons and awards a free balloon if jewels already reach the next price. onClickVideo
 * installs a Heyzap display listener, and a completed video runs OnVideoCompleted, which adds the
 * jewels, repeats the unlock check and refreshes the jewel label. Init should run once per panel
 * because each call adds listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using Heyzap;
using SmartLocalization;
using UnityEngine.Events;

public class GameOverVideoPanel : UIBase {

	/// <summary>
	/// Set only once a video completes. After that, video clicks do nothing for the life of this
	/// panel.
	/// </summary>
	bool videoWatched = false;

    public GameOverVideoPanel()
    {
    }

    private void Awake()
    {
        ElvevoPanel panel = GetComponent<ElvevoPanel>();
        panel.RegisterIntroTweenTarget("scoreElement", 0.1f, 0.3f);
        panel.RegisterIntroTweenTarget("videoElement", 0.1f, 0.5f);
        panel.RegisterIntroTweenTarget("jewelElement", 0.1f, 0.7f);
    }

	public void Init(int score)
	{
		// Clears any listener that an earlier onClickVideo installed before this panel is set up.
		HZIncentivizedAd.SetDisplayListener(null);

		GetChildComponent<Text>("scoreElement/scoreField").text = score.ToString();
        GetChildComponent<Text>("scoreElement/bestScoreField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("highscore") + "<color=#ffffff>" + (int)GameStatic.GetDailyBestScore() + "</color>";
        GetChildComponent<Button>("btnHome").onClick.AddListener(OnClickHome);

        int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice() - GameStatic.jewelsCount.GetValue();
        GetChildComponent<Text>("jewelElement/jewelLeftField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("nextFreeBalloon") + jewelLeftCount;

        RectTransform btnReplay = transform.Find("btnPlay").GetComponent<RectTransform>();
        // The play button stays hidden at zero scale until GameStatic.SHOW_PLAY_BUTTON_DELAY
        // passes, then eases to full size over 0.3 s.
        tweeny.Tweeny.Create(() =>
        {
            btnReplay.localScale = Vector3.zero;
            btnReplay.gameObject.SetActive(false);
        }).Delay(GameStatic.SHOW_PLAY_BUTTON_DELAY).Event((tween) =>
        {
            btnReplay.gameObject.SetActive(true);
        }).Tween(0.3f, time =>
        {
            btnReplay.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, tweeny.Tweeny.EaseOut(time));
        }).Begin();
		
		GetChildComponent<Button>("btnPlay").onClick.AddListener(onClickPlay);
		GetChildComponent<Button>("videoElement/background").onClick.AddListener(onClickVideo);

		if (GameStatic.balloonManager.HasLockedBalloon()) {
			// Reaching the price sets jewels to 0 instead of subtracting it, so 120 jewels at a
			// price of 100 leave 0.
			if (GameStatic.jewelsCount.GetValue() >= GameStatic.balloonManager.GetNextFreeBalloonPrice ()) {
				GameStatic.jewelsCount.SetValue (0);
				BalloonData balloonData = GameStatic.balloonManager.UnlockFreeBalloon();
                AchievmentManager.UnlockBalloonCollection(GameStatic.balloonManager.GetTotalUnlockedBalloonCount());
                GameStatic.lastPlayedBallon.SetValue(balloonData.name);

                Debug.Log("last played balloon : " + balloonData.name);
				GetChildComponent<NewFreeBalloonElement> ("newFreeBalloonElement").Open (balloonData);
			}
		}
	}

    void OnClickHome()
    {
        SoundManager.PlayClick();
        GameStatic.autoReplayAtStart = false;
        Application.LoadLevel("game");
    }

	void onClickVideo()
	{
		if (videoWatched)
						return;
		GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "gameOver", "clickToVideo", 1);
		SoundManager.PlayClick ();

		ElvevoPanel.OpenPanel ("LoadingPanel");
		PLog.Log ("START HZIncentivizedAd");

		// Every reported state closes the loading panel. Only "incentivized_result_complete"
		// grants the reward.
		HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			
			ElvevoPanel.ClosePanel("LoadingPanel");
			
			PLog.Log("HZIncentivizedAd state : "+adState);

			if(adState.Equals("incentivized_result_complete")) {
				OnVideoCompleted ();
			}
		};
		
		HZIncentivizedAd.SetDisplayListener (listener);
		HZIncentivizedAd.Show();
	}

	void OnVideoCompleted()
	{
		// Removes the listener so later ad states are not handled here, then fetches the next ad.
		HZIncentivizedAd.SetDisplayListener (null);
		HZIncentivizedAd.Fetch();
		videoWatched = true;
		// Example: 90 jewels at a price of 100 become 105. That passes the check below, which
		// resets the count to 0 and unlocks a balloon.
		GameStatic.jewelsCount.Inc (15);
		TweenPosition.Begin (this.transform.Find ("videoElement/watchContent").gameObject, 0.4f, new Vector3 (-1013.64f, 0, 0));

					if (GameStatic.balloonManager.HasLockedBalloon () && GameStatic.jewelsCount.GetValue () >= GameStatic.balloonManager.GetNextFreeBalloonPrice ()) {
			GameStatic.jewelsCount.SetValue (0);
						BalloonData balloonData = GameStatic.balloonManager.UnlockFreeBalloon ();
                        AchievmentManager.UnlockBalloonCollection(GameStatic.balloonManager.GetTotalUnlockedBalloonCount());
                        Debug.Log("last played balloon : " + balloonData.name);
                        GameStatic.lastPlayedBallon.SetValue(balloonData.name);

                        GetChildComponent<NewFreeBalloonElement>("newFreeBalloonElement").Open(balloonData);
						}
        // Recomputed after the reward and any unlock, so the label shows the current shortfall.
        int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice() - GameStatic.jewelsCount.GetValue();
        GetChildComponent<Text>("jewelElement/jewelLeftField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("nextFreeBalloon") + jewelLeftCount;
	}

	void onClickPlay()
	{
		SoundManager.PlayClick ();
		if (NoLifePanel.IsOpenable ()) {
			ElvevoPanel.OpenPanel("NoLifePanel");
		} else {
			// Set before reloading so the home and main panels hide in Awake and play restarts
			// directly.
			GameStatic.autoReplayAtStart = true;
			Application.LoadLevel (Application.loadedLevelName);
		}
	}

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

}

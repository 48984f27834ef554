/*
 * Shows the game-over screen for a new high score: the score in an animated highscore badge, a
 * rate-the-app button, replay and home buttons, and the jewels left until the next free balloon.
 * When the jewel count has reached the next price, Init also awards a free balloon, resetting
 * jewels and opening the new-balloon element. Init should run once per panel, since each call adds
 * listeners and re-runs the unlock check.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using SmartLocalization;
using UnityEngine.Events;

public class GameOverHighScorePanel : UIBase {

    public GameOverHighScorePanel()
    {
    }

    private void Awake()
    {
        ElvevoPanel panel = GetComponent<ElvevoPanel>();
        panel.RegisterIntroTweenTarget("scoreElement", 0.1f, 0.3f);
        panel.RegisterIntroTweenTarget("rateElement", 0.1f, 0.5f);

        if (GameStatic.balloonManager.HasLockedBalloon())
        {
            panel.RegisterIntroTweenTarget("jewelElement", 0.1f, 0.7f);
        }

        // The highscore badge tweens in last: after a 1 s delay, over 0.2 s.
        panel.RegisterIntroTweenTarget("scoreElement/highscore", 1, 0.2f);
    }

    public void Init(int score)
    {
        GetChildComponent<Text>("scoreElement/highscore/scoreField").text = score.ToString();
        GetChildComponent<Button>("btnHome").onClick.AddListener(OnClickHome);
        SoundManager.PlayNewHighscore();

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
            GetChildComponent<Button>("rateElement/background").onClick.AddListener(RateApp);

        if (GameStatic.balloonManager.HasLockedBalloon())
        {
            // Reaching the price unlocks a balloon and sets jewels to 0 rather than subtracting
            // the price, so 130 jewels at a price of 100 leave 0, not 30.
            if (GameStatic.jewelsCount.GetValue() >= GameStatic.balloonManager.GetNextFreeBalloonPrice())
            {
                GameStatic.jewelsCount.SetValue(0);
                BalloonData balloonData = GameStatic.balloonManager.UnlockFreeBalloon();
                // The achievement is updated with the total unlocked count, read after the unlock.
                AchievmentManager.UnlockBalloonCollection(GameStatic.balloonManager.GetTotalUnlockedBalloonCount());

                Debug.Log("last played balloon : " + balloonData.name);
                GameStatic.lastPlayedBallon.SetValue(balloonData.name);

                GetChildComponent<NewFreeBalloonElement>("newFreeBalloonElement").Open(balloonData);
            }

            // Computed after any unlock, so it uses the reset count and whatever price
            // GetNextFreeBalloonPrice returns now.
            int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice() - GameStatic.jewelsCount.GetValue();
            GetChildComponent<Text>("jewelElement/jewelLeftField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("nextFreeBalloon") + jewelLeftCount;
        }
    }

    void OnClickHome()
    {
        SoundManager.PlayClick();
        GameStatic.autoReplayAtStart = false;
        Application.LoadLevel("game");
    }

    void RateApp()
    {
        GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "gameOver", "clickToRate", 1);

        SoundManager.PlayClick();
        Application.OpenURL(GameStatic.storePageURL);
    }

    void onClickPlay()
    {
        GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "gameOver", "clickToPlay", 1);
        SoundManager.PlayClick();
        if (NoLifePanel.IsOpenable())
        {
            ElvevoPanel.OpenPanel("NoLifePanel");
        }
        else
        {
            // Set before reloading so the home and main panels hide in Awake and play restarts
            // directly.
            GameStatic.autoReplayAtStart = true;
            Application.LoadLevel(Application.loadedLevelName);
        }
    }

    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

}

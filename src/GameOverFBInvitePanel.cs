/*
 * Shows a game-over screen with the run's score, the daily best and, while a balloon is still
 * locked, how many jewels remain until the next free one, plus home, replay and Facebook invite
 * buttons. Awake registers the intro tweens, then Init fills the labels and adds the button
 * listeners. Init should run once per panel, since each call adds another listener. Home and
 * replay reload a scene and set GameStatic.autoReplayAtStart, which the home and main panels read
 * in Awake to decide whether to show.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using SmartLocalization;
using UnityEngine.Events;

public class GameOverFBInvitePanel : UIBase {

    public GameOverFBInvitePanel()
    {
    }

    private void Awake()
    {
        ElvevoPanel panel = GetComponent<ElvevoPanel>();
        // Equal first values and rising second values stagger the elements. The jewel element is
        // registered only when Init will fill it.
        panel.RegisterIntroTweenTarget("scoreElement", 0.1f, 0.3f);
        panel.RegisterIntroTweenTarget("facebookElement", 0.1f, 0.5f);

        if (GameStatic.balloonManager.HasLockedBalloon())
        {
            panel.RegisterIntroTweenTarget("jewelElement", 0.1f, 0.7f);
        }
    }

    public void Init(int score)
    {
        GetChildComponent<Text>("scoreElement/scoreField").text = score.ToString();
        // The daily best is cast to int, dropping any fraction, and shown in white after the
        // localized label.
        GetChildComponent<Text>("scoreElement/bestScoreField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("highscore") + "<color=#ffffff>" + (int)GameStatic.GetDailyBestScore() + "</color>";
        GetChildComponent<Button>("btnHome").onClick.AddListener(OnClickHome);

        if (GameStatic.balloonManager.HasLockedBalloon())
        {
            // Jewels still needed: a price of 100 with 40 jewels held shows 60.
            int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice() - GameStatic.jewelsCount.GetValue();
            GetChildComponent<Text>("jewelElement/jewelLeftField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("nextFreeBalloon") + jewelLeftCount;
        }

        RectTransform btnReplay = transform.Find("btnPlay").GetComponent<RectTransform>();

        // The play button starts hidden at zero scale and is shown again after
        // GameStatic.SHOW_PLAY_BUTTON_DELAY. It then grows to full size over 0.3 s with ease-out.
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
        GetChildComponent<Button>("facebookElement/background").onClick.AddListener(onClickLogin);
    }

    void OnClickHome()
    {
        SoundManager.PlayClick();
        GameStatic.autoReplayAtStart = false;
        Application.LoadLevel("game");
    }

    void onClickLogin()
    {
        GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "gameOver", "clickToFacebookFriends", 1);

        ElvevoPanel.GetPanel<MainPanel>("MainPanel").OnClickInvite();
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

/*
 * Shows a game-over screen with the run's score, the daily best and, while a balloon is still
 * locked, the jewels left until the next free one, plus home, replay and Facebook buttons. Awake
 * registers staggered intro tweens, and Init fills the labels and adds listeners, so Init should
 * run once per panel because every call adds another listener. The Facebook button hands off to
 * MainPanel.OnClickInvite, which opens LoadingPanel and starts a Facebook app invite.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using SmartLocalization;
using UnityEngine.Events;

public class GameOverFBLoginPanel : UIBase {

    public GameOverFBLoginPanel()
    {
    }

    private void Awake()
    {
        ElvevoPanel panel = GetComponent<ElvevoPanel>();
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
        GetChildComponent<Text>("scoreElement/bestScoreField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("highscore") + "<color=#ffffff>" + (int)GameStatic.GetDailyBestScore() + "</color>";
        GetChildComponent<Button>("btnHome").onClick.AddListener(OnClickHome);

        if (GameStatic.balloonManager.HasLockedBalloon())
        {
            int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice() - GameStatic.jewelsCount.GetValue();
            // Shows price minus jewels held, e.g. a price of 50 with 20 jewels gives 30. This
            // panel never unlocks a balloon, so nothing changes the count first.
            GetChildComponent<Text>("jewelElement/jewelLeftField").text = SmartLocalization.LanguageManager.Instance.GetTextValue("nextFreeBalloon") + jewelLeftCount;
        }

        RectTransform btnReplay = transform.Find("btnPlay").GetComponent<RectTransform>();

        // The play button starts hidden at zero scale, reappears after
        // GameStatic.SHOW_PLAY_BUTTON_DELAY and eases up to full size over 0.3 s.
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

    void onClickLogin()
    {
        GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "gameOver", "clickToFacebookLogin", 1);

        SoundManager.PlayClick();
        // Cleared so that a later scene load shows the home and main panels rather than skipping
        // them.
        GameStatic.autoReplayAtStart = false;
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
            // Set before the reload so the home and main panels hide themselves in Awake and play
            // starts directly.
            GameStatic.autoReplayAtStart = true;
            Application.LoadLevel(Application.loadedLevelName);
        }
    }

    void OnClickHome()
    {
        SoundManager.PlayClick();
        GameStatic.autoReplayAtStart = false;
        Application.LoadLevel("game");
    }

    void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

}

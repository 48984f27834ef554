/*
 * Runs the home screen: it registers intro and outro tweens, shows a countdown to the end of the
 * server day, bobs the nacelle, and starts play by reloading the scene with
 * GameStatic.autoReplayAtStart set. On that reload, Awake sees the flag and clears
 * ElvevoPanel.activeAtStart for this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : UIBase {

    private Text newLevelField;
    UnityEngine.UI.Button btnPlay;

    private Transform nacelle;

    void Awake()
    {
        ElvevoPanel panel = GetComponent<ElvevoPanel>();

        panel.RegisterIntroTweenTarget("nacelleContainer", 1.2f, 2f);
        panel.RegisterIntroTweenTarget("timerZone", 0.7f, 0.8f);
        panel.RegisterIntroTweenTarget("btnPlay", 0.9f, 0.8f);

        panel.RegisterOutroTweenTarget("nacelleContainer", 0.5f, 0.5f);
        panel.RegisterOutroTweenTarget("timerZone", 0.8f, 2f);
        panel.RegisterOutroTweenTarget("btnPlay", 0.8f, 2f);

        if (GameStatic.autoReplayAtStart)
        {
            GetComponent<ElvevoPanel>().activeAtStart = false;
        }
    }

    void Start()
    {
        Debug.Log("Home start");
        newLevelField = GetChildComponent<Text>("timerZone/timerField");
        AchievmentManager.UnlockBalloonCollection(GameStatic.balloonManager.GetTotalUnlockedBalloonCount());
        nacelle = transform.Find("nacelleContainer/nacelle");

        GetChildComponent<Button>("btnPlay").onClick.AddListener(OnClickPlay);

        if (NoLifePanel.IsOpenable())
        {
            ElvevoPanel.OpenPanel("NoLifePanel");
        }
    }

    void OnClickPlay()
    {
        SoundManager.PlayClick();
        GameStatic.autoReplayAtStart = true;
        GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().LogEvent("UI", "home", "display", 1);
        Application.LoadLevel(Application.loadedLevelName);
    }

    void Update()
    {
        UpdateTimer();
        UpdateNacelle();
    }

    void UpdateTimer()
    {
        // Counts down to 23:59:59 of the server day. At 22:05:30 the label reads 01:54:29, and at
        // 23:59:59 it reads 00:00:00.
        System.DateTime endOfDayTime = new System.DateTime(GameStatic.SERVER_TIME.Year, GameStatic.SERVER_TIME.Month, GameStatic.SERVER_TIME.Day, 23, 59, 59);
        System.TimeSpan timeDiff = endOfDayTime.Subtract(GameStatic.SERVER_TIME);
        // The span is under a day, so TimeSpan.Hours stays below 24 and two-digit padding covers
        // each part.
        string hours = timeDiff.Hours < 10 ? "0"+timeDiff.Hours : timeDiff.Hours.ToString();
        string minutes = timeDiff.Minutes < 10 ? "0" + timeDiff.Minutes : timeDiff.Minutes.ToString();
        string seconds = timeDiff.Seconds < 10 ? "0" + timeDiff.Seconds : timeDiff.Seconds.ToString();
        newLevelField.text = hours + ":" + minutes + ":" + seconds;
    }

    void UpdateNacelle()
    {
        Vector3 localPosition = nacelle.localPosition;
        // x and y are replaced each frame while z is kept. y swings ±15 with a period near 4.8 s,
        // and x swings ±40 with a period near 12.6 s.
        localPosition.y = Mathf.Cos(Time.timeSinceLevelLoad * 1.3f) * 15;
        localPosition.x = Mathf.Cos(Time.timeSinceLevelLoad * 0.5f) * 40;
        nacelle.localPosition = localPosition;
    }

    void OnEnable()
    {
        Debug.Log("Enable home panel");
    }
}

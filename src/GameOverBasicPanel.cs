/*
 * Fills the game-over panel with the score, the daily best and a countdown to the next free
 * balloon, and wires up its home and replay buttons. Awake registers the intro tweens before Init
 * runs. When enough jewels have been collected, Init also spends them on a free balloon, reports
 * the collection achievement and makes that balloon the one played next.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;
using System.IO;
using ShareLib;
using DG.Tweening;

public class GameOverBasicPanel : UIBase
{
    private void Awake ()
    {
        ElvevoPanel panel = this.GetComponent<ElvevoPanel> ();
        panel.RegisterIntroTweenTarget ("scoreElement", 0.1f, 0.3f);
        // The jewel counter animates in only when there is still a balloon to earn, which matches
        // the section Init fills.
        if (GameStatic.balloonManager.HasLockedBalloon ()) {
            panel.RegisterIntroTweenTarget ("jewelElement", 0.1f, 0.5f);
        }
    }

    public void Init (int score)
    {
        this.GetChildComponent<Text> ("scoreElement/scoreField").text = score.ToString ();
        this.GetChildComponent<Text> ("scoreElement/bestScoreField").text = LanguageManager.Instance.GetTextValue ("highscore") + "<color=#ffffff>" + ((int)GameStatic.GetDailyBestScore ()) + "</color>";
        this.GetChildComponent<Button> ("btnHome").onClick.AddListener (OnClickHome);

        // The replay button is hidden and scaled to zero, then shown after 1.2 seconds and grown
        // to full size over 0.3 seconds with ease-out.
        RectTransform btnReplay = transform.Find ("btnPlay").GetComponent<RectTransform> ();
        tweeny.Tweeny.Create (() => {
            btnReplay.localScale = Vector3.zero;
            btnReplay.gameObject.SetActive (false);
        }).Delay (1.2f).Event (delegate(tweeny.TweenyQueue queue) {
            btnReplay.gameObject.SetActive (true);
        }).Tween (0.3f, delegate(float time) {
            btnReplay.localScale = Vector3.Lerp (Vector3.zero, Vector3.one, tweeny.Tweeny.EaseOut (time));
        }).Begin ();
        this.GetChildComponent<Button> ("btnPlay").onClick.AddListener (onClickPlay);

        //newFreeBalloonElement
        if (GameStatic.balloonManager.HasLockedBalloon ()) {
            // The jewel count is reset to zero rather than reduced by the price: with 30 jewels
            // and a price of 25, the 5 extra jewels are dropped.
            if (GameStatic.jewelsCount.GetValue () >= GameStatic.balloonManager.GetNextFreeBalloonPrice ()) {
                GameStatic.jewelsCount.SetValue (0);
                BalloonData balloonData = GameStatic.balloonManager.UnlockFreeBalloon ();
                AchievmentManager.UnlockBalloonCollection (GameStatic.balloonManager.GetTotalUnlockedBalloonCount ());
                Debug.Log ("last played balloon : " + balloonData.name );
                GameStatic.lastPlayedBallon.SetValue (balloonData.name);
                this.GetChildComponent<NewFreeBalloonElement> ("newFreeBalloonElement").Open (balloonData);
            }

            // Computed after any unlock, so it compares the next balloon's price against the
            // possibly reset count; after the example above it shows the full next price.
            int jewelLeftCount = GameStatic.balloonManager.GetNextFreeBalloonPrice () - GameStatic.jewelsCount.GetValue ();
            this.GetChildComponent<Text> ("jewelElement/jewelLeftField").text = LanguageManager.Instance.GetTextValue ("nextFreeBalloon") + jewelLeftCount;
        }
    }

    private void OnClickHome ()
    {
        SoundManager.PlayClick();
        // Home and replay both reload a scene, and this flag tells the reloaded scene whether to
        // start a run straight away.
        GameStatic.autoReplayAtStart = false;
        Application.LoadLevel ("game");
    }

    private void onClickPlay ()
    {
        GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4> ().LogEvent ("UI", "gameOver", "clickToPlay", 1);
        SoundManager.PlayClick();
        // When NoLifePanel can open, it is shown instead of restarting.
        if (NoLifePanel.IsOpenable()) {
            ElvevoPanel.OpenPanel("NoLifePanel");
        } else {
            GameStatic.autoReplayAtStart = true;
            Application.LoadLevel (Application.loadedLevelName);
        }
    }



    private IEnumerator ShowContinueButton ()
    {
        transform.Find ("btnPlay").gameObject.SetActive (false);
        yield return new WaitForSeconds (GameStatic.SHOW_PLAY_BUTTON_DELAY);
        transform.Find ("btnPlay").gameObject.SetActive (true);
    }

    // Use this for initialization
    void Start ()
    {
        
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }
}

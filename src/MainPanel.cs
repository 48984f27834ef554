/*
 * Runs the main menu grid: Facebook connect or invite, balloon store, achievements, leaderboard
 * and options buttons. Start wires the buttons and shows either the connect or the invite child of
 * the Facebook button, and Update swaps them whenever FB.IsLoggedIn changes. OnClickInvite is
 * public so the game-over panels can open a Facebook app invite through this panel. It shows
 * LoadingPanel until the invite callback returns. Awake clears ElvevoPanel.activeAtStart when
 * GameStatic.autoReplayAtStart is set.
 */
using Facebook.Unity;
using GooglePlayGames;
using elvevo.social;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainPanel : UIBase {

    private Button btnFacebook;
    private Button btnInvite;
    private bool facebookLoggedStatus;

    public MainPanel()
    {
    }

    void Awake()
        {
            ElvevoPanel panel = GetComponent<ElvevoPanel>();
            panel.RegisterIntroTweenTarget("grid", 1f, 0.3f);

            panel.RegisterOutroTweenTarget("grid", 0f, 0.1f);

            if (GameStatic.autoReplayAtStart)
            {
                GetComponent<ElvevoPanel>().activeAtStart = false;
            }
        }

    // Use this for initialization
    void Start () {

        Debug.Log("start main panel");

        btnFacebook = GetChildComponent<Button>("grid/btnFacebook");
        btnFacebook.onClick.AddListener(OnClickFacebook);
        // Cached so Update can detect a later login or logout.
        facebookLoggedStatus = FB.IsLoggedIn;
        transform.Find("grid/btnFacebook/connect").gameObject.SetActive(!facebookLoggedStatus);
        transform.Find("grid/btnFacebook/invite").gameObject.SetActive(facebookLoggedStatus);

        Button btnStore = GetChildComponent<Button>("grid/btnBalloons");
        btnStore.onClick.AddListener(OnClickStore);
        Debug.Log("button balloon : " + btnStore);

        Button btnAchievement = GetChildComponent<Button>("grid/btnAchievements");


        btnAchievement.onClick.AddListener(OnClickAchievements);

        Button btnLeaderboard = GetChildComponent<Button>("grid/btnLeaderboard");

        btnLeaderboard.onClick.AddListener(OnClickLeaderboard);

        GetChildComponent<Button>("grid/btnOption").onClick.AddListener(OnClickOption);

        UpdateLoggedState();

    }

    void OnClickFacebook()
    {
        // While social login is canceled or not connected, every social button restarts the login
        // process instead of acting.
        if(SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.canceled || SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.notConnected)
        {
            SocialInitializer.instance.StartSocialProcess(string.Empty);
        }
        else
        {
            // Once social login is up, a logged-in Facebook user gets the invite dialog and anyone
            // else is sent to link Facebook.
            if (FB.IsLoggedIn)
            {
                OnClickInvite();
            }
            else
            {
                SocialInitializer.instance.LinkToFacebook();
            }
        }
    }

    void OnClickLeaderboard()
    {
        if(SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.canceled || SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.notConnected)
        {
            SocialInitializer.instance.StartSocialProcess(string.Empty);
        }
        else
        {
            // Opens the Google Play Games leaderboard UI for the given leaderboard ID.
            PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
        }     
    }

    void OnClickAchievements()
    {
        if (SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.canceled || SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.notConnected)
        {
            SocialInitializer.instance.StartSocialProcess(string.Empty);
        }
        else
        {
            // Without ClanOfTheCloudUtil.isLogged the click does nothing.
            if (ClanOfTheCloudUtil.isLogged)
            {
                Social.ShowAchievementsUI();
            }
        }
    }

    void OnClickOption()
    {
        SoundManager.PlayClick();
        ElvevoPanel.OpenPanel("OptionPanel");
    }

    void OnClickStore()
    {
        Debug.Log("click store");
        SoundManager.PlayClick();
        ElvevoPanel.OpenPanel("StorePanel");
    }

    public void Open() {

    }

    void UpdateLoggedState()
    {

    }

    /// <summary>
    /// Called from this panel's Facebook button and from the game-over panels. LoadingPanel stays
    /// open until OnInvitationSended runs.
    /// </summary>
    public void OnClickInvite()
    {
        SoundManager.PlayClick();

        ElvevoPanel.OpenPanel("LoadingPanel");

        FB.Mobile.AppInvite(new System.Uri("https://fb.me/YOUR_APP_LINK_ID"), new System.Uri("http://studio.example/img/appinvite_airballoon.jpg"), callback: OnInvitationSended);
    }

    /// <summary>
    /// Closes the loading panel whatever the invite result, since the result is not inspected.
    /// </summary>
    void OnInvitationSended(IAppInviteResult result)
    {
        ElvevoPanel.ClosePanel("LoadingPanel");
    }

    void OnFriendsInvited(IResult result) {
        Debug.Log("friends invited");
        ElvevoPanel.ClosePanel("LoadingPanel");
    }

    void Update()
    {
        // Polled each frame because a login or logout can finish after Start, e.g. after
        // LinkToFacebook.
        if(FB.IsLoggedIn != facebookLoggedStatus)
        {
            facebookLoggedStatus = FB.IsLoggedIn;
            transform.Find("grid/btnFacebook/connect").gameObject.SetActive(!facebookLoggedStatus);
            transform.Find("grid/btnFacebook/invite").gameObject.SetActive(facebookLoggedStatus);
        }
    }

}

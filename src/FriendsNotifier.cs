/*
 * Sends a friend a localized push notification at most once per friend, seed and score, and only
 * when the player is logged in to Clan of the Cloud. The message is built for every supported
 * language by switching the active language in turn. The player's language is restored before the
 * event is sent.
 */
using UnityEngine;
using elvevo.social;
using CielaSpike;
using CotcSdk;
using SmartLocalization;

public class FriendsNotifier
{
    public static void NotifyForHighscore(string gamerID, int friendScore) {
		if (!elvevo.social.ClanOfTheCloudUtil.isLogged) {
			return;
		}
        // The key is written before sending, so a send that fails is not tried again for the same
        // friend, seed and score; a different score makes a new key.
        string key = "highscoreNotify_" + gamerID + "_" + GameStatic.RND_SEED + "_" + friendScore;
        bool haveBeenNotified = PlayerPrefs.GetInt(key, 0) == 1;
        if (haveBeenNotified) {
            return;
        }

        PlayerPrefs.SetInt(key, 1);
        PLog.Log("send notif to " + gamerID);
        PushNotification pn = new PushNotification();
        var backupCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
        var supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
        for (int i = 0; i < supportedLanguages.Count; ++i) {
            // Switches the active language for each entry to build one message per language; the
            // player's language is put back after the loop.
            LanguageManager.Instance.ChangeLanguage(supportedLanguages[i].languageCode);
            string message = LanguageManager.Instance.GetTextValue("exceededNotification");
            message = message.Replace("{friend}", (string)ClanOfTheCloudUtil.GamerProfile["displayName"]);
            pn.Message(supportedLanguages[i].languageCode, message);
        }
        LanguageManager.Instance.ChangeLanguage(backupCulture);

        ClanOfTheCloudUtil.Gamer.Community.SendEvent(gamerID, CotcSdk.Bundle.CreateObject(), pn).Catch(e => {
            PLog.Log("send notif error : " + e.Message);
        }).Done(dummy => {
            PLog.Log("notif sended");
        });
    }
}

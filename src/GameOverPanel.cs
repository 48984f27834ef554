/*
 * Shows a game-over score, slides the score and replay button in, may show an interstitial ad, and
 * reloads the current scene with auto-replay on when replay is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : UIBase {
	UnityEngine.UI.Button btnPlay;

	public void SetScore(int score)
	{
        GetChildComponent<Text>("scoreElement/scoreField").text = "SCORE: " + score;
		GameObject scoreElement = transform.Find ("scoreElement").gameObject;
		TweenPosition.From (scoreElement, 0.3f, new Vector3 (0, 700, 0)).Customize (UITweener.Method.EaseIn, UITweener.Style.Once, 0.7f);
		// This local is the button's GameObject, separate from the Button field that Start fills.
		GameObject btnPlay = transform.Find ("btnPlay").gameObject;
		TweenPosition.From (btnPlay, 0.3f, new Vector3 (0, 700, 0)).Customize (UITweener.Method.EaseIn, UITweener.Style.Once, 1);

		if (GameStatic.interstitialDelay.Check ()) {
			Heyzap.HZInterstitialAd.Show();
		}
	}

	void Start()
	{
		btnPlay = GetChildComponent<Button> ("btnPlay");
		btnPlay.onClick.AddListener (OnClickReplay);
	}

	void OnClickReplay()
	{
		Debug.Log ("replay");
		GameStatic.autoReplayAtStart = true;
		Application.LoadLevel (Application.loadedLevelName);
	}
	
	void Update () {
	
	}
}

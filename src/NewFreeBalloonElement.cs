/*
 * Reveals a newly won balloon: it plays the element's open animation over 0.5 seconds, shows the
 * balloon's snapshot sprite at its native size and plays the new-balloon sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewFreeBalloonElement : MonoBehaviour
{
	public void Open (BalloonData balloonData)
	{
		GetComponent<EasyTween> ().SetAnimatioDuration (0.5f);
		GetComponent<EasyTween> ().OpenCloseObjectAnimation ();
		Image image = transform.Find ("balloonContainer/Image").GetComponent<Image> ();
		image.sprite = Resources.Load<Sprite> ("Balloons/snapshot/" + balloonData.name);
		image.SetNativeSize ();
		SoundManager.PlayNewBalloon ();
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

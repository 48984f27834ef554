/*
 * Drives one balloon tile in a selection grid, switching its child objects, tint and clickability
 * between the Locked, Unlocked and Using states. SetBalloonData must run first: it loads the
 * tile's snapshot sprite and picks the state from the balloon's lock flag and from the last played
 * balloon. SetAsLocked later reads the stored data for its price label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonButton : MonoBehaviour
{
    public enum ButtonStatus {
        Locked,
        Unlocked,
        Using
    }

    /// <summary>
    /// Holds Locked, the enum's first value, until a state setter runs.
    /// </summary>
    private ButtonStatus currentStatus;
    private BalloonData balloonData;

    // Use this for initialization
    void Start ()
    {
        
    }

    public ButtonStatus GetCurrentStatus() {
        return currentStatus;
    }
	
	public void SetBalloonData(BalloonData balloonData) {
        Image balloon = this.transform.Find ("balloon").GetComponent<Image>();
        balloon.sprite = Resources.Load<Sprite>("Balloons/snapshot/" + balloonData.name);
        balloon.SetNativeSize ();
        balloon.transform.localScale = Vector3.one * 0.7f;

        this.balloonData = balloonData;

        if (balloonData.isLocked()) {
            SetAsLocked();
        }
        else{
            SetAsUnlocked();
        }

        // Checked after the lock state, so the last played balloon ends up as Using in place of
        // Unlocked.
        if (balloonData.name == GameStatic.lastPlayedBallon.GetValue()) {
            SetAsUsing();
        }
    }

    public BalloonData GetBalloonData() {
        return balloonData;
    }

    public void SetAsLocked() {
        Image balloon = this.transform.Find ("balloon").GetComponent<Image>();
        this.transform.Find ("pictUse").gameObject.SetActive(false);
        this.transform.Find("priceField").gameObject.SetActive(true);
		this.transform.Find ("priceField").GetComponent<Text> ().text = balloonData.GetPrice ();
        this.transform.Find ("locker").gameObject.SetActive (false);
        // Half-transparent grey marks a balloon that is still locked, and its price label is
        // shown; the button stays clickable.
        balloon.color = new Color32(128,128,128,128);
        this.GetComponent<Button>().interactable = true;
        currentStatus = ButtonStatus.Locked;
    }

    public void SetAsUnlocked() {
        Image balloon = this.transform.Find ("balloon").GetComponent<Image>();
        this.transform.Find ("pictUse").gameObject.SetActive(true);
        this.transform.Find("priceField").gameObject.SetActive(false);
        this.transform.Find ("locker").gameObject.SetActive (false);
        balloon.color = new Color32(255,255,255,255);
        this.GetComponent<Button>().interactable = true;
        currentStatus = ButtonStatus.Unlocked;
    }

    /// <summary>
    /// Keeps the unlocked look but turns off clicking, because this is the balloon already in use.
    /// </summary>
    public void SetAsUsing() {
        SetAsUnlocked ();
        this.GetComponent<Button>().interactable = false;
        currentStatus = ButtonStatus.Using;
    }

    // Update is called once per frame
    void Update ()
    {
       
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

public class PlayButton : MonoBehaviour, IPointerDownHandler
{

	// Use this for initialization
	void Start ()
	{
	
	}

	
	/// <summary>
	/// Starts on pointer down rather than on click; expects an object named GameManager in the
	/// scene.
	/// </summary>
	public void OnPointerDown (PointerEventData data)
	{
		ElvevoPanel.ClosePanel ("MainPanel");
		GameObject gameManager = GameObject.Find ("GameManager");

		gameManager.GetComponent<GameManager> ().StartToPlay ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

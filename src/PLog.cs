/*
 * Static logger that sends each message to the Unity console and prepends it to an on-screen text
 * panel. The panel is held by one persistent GameObject, which the first Log call finds or
 * creates. The button in the corner stays blank and transparent until debug mode is on, and then
 * it opens the panel. GUI layout is scaled from a 360x640 reference to the real screen size.
 */
using UnityEngine;

public class PLog : MonoBehaviour {


	private static PLog instance = null;
	public static void Log(string msg)
	{
		Create ();
		Debug.Log ("PLOG : " + msg);
		instance.AddMessage(msg);

	}
	/// <summary>
	/// Force and Clear use instance directly, so Log must have run once first to set it.
	/// </summary>
	public static void Force()
	{
		instance.isDebugMode = true;
	}
	public static void Clear()
	{
		instance.messages = string.Empty;
	}

	static bool created = false;
	private static void Create()
	{
		if (created) {
			return;
		} else {

			GameObject gobj = GameObject.Find ("ElvevoConsole");

			if (gobj == null) {
				GameObject consoleObject = new GameObject ();
				instance = consoleObject.AddComponent<PLog> ();
				consoleObject.name = "ElvevoConsole";
			}
			else {
				instance = gobj.GetComponent<PLog> ();
			}
			
		}
	}

	private bool isOpened = false;
	private int clickCount = 0;
	private float timeToClick = 0;

	private string messages = string.Empty;
	private void AddMessage(string msg)
	{
		// Newest message goes first.
		messages = msg + "\n" + messages;
	}
	public bool isDebugMode = false;



	float native_width = 360;
	float native_height = 640;




	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this.gameObject);
	
	}
	
	// Update is called once per frame
	void Update () 	{
		if(clickCount>0)
		{
			timeToClick += Time.deltaTime;
		}
	}
	void OnGUI () {

		// For example, a 720-pixel-wide screen gives rx = 2, so every rect is drawn twice as wide.
		float rx = Screen.width / native_width;
		float ry = Screen.height / native_height;
		GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity,new Vector3(rx,ry,1));


		GUI.skin.textArea.alignment = TextAnchor.UpperLeft;
		GUI.skin.box.alignment = TextAnchor.UpperLeft;

		GUI.color = Color.white;

		if(isOpened)
		{
			GUI.backgroundColor = new Color(0,0,0,1);
			if(GUI.Button (new Rect (10, 5, 50, 20), "Close"))
			{
				isOpened = false;
			}
			GUI.skin.box.wordWrap = true;
			GUI.Box (new Rect (0, 30, native_width, native_height - 30), messages);

		}
		else
		{
			if(!isDebugMode)
			{
				GUI.backgroundColor = new Color(0,0,0,0);
			}
			else
			{
				GUI.backgroundColor = new Color(0,0,0,1);
			}
			string displayStr = string.Empty;
			if(isDebugMode)
			{
				displayStr = "Open";
			}
			if(GUI.Button (new Rect (10, 5, 50, 20), displayStr ))
			{
				if(!isDebugMode)
				{
					// Five taps, each within one second of the previous tap, turn on debug mode. A
					// longer gap restarts the count, and the first tap finds timeToClick at 0
					// because Update only counts while clickCount is above 0.
					if(timeToClick>1)
					{
						clickCount = 0;
					}
					timeToClick = 0;
					clickCount++;
					if(clickCount>4)
					{
						isDebugMode = true;
					}
				}
				else
				{
					isOpened = true;
				}

			}

		}
		
	}
}

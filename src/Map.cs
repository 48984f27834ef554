/*
 * Builds the level as a chain of platform prefabs. Each platform is placed at the previous one's
 * endPoint, and its prefab is drawn from a Random seeded with GameStatic.RND_SEED, so the layout
 * repeats for the same seed. Checkpoints are inserted at an interval that grows. Init lays the
 * start platform, then either rebuilds up to the saved daily checkpoint or adds two platforms.
 * Update appends platforms as the camera nears the end of the chain. AddPlatform uses the Random
 * created in Start, so Start must have run before Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map : MonoBehaviour
{

	private System.Random random;
	Transform lastEndPoint;
	public bool onlyTestPlatform = false;
	public int testPlatformID=0;
	public int totalPlatforms = 23;

	int checkPointInterval = 3; // the number of plateform between each checkpoints
	private int currentPlatformColorIndex=0;
	public Color[] platformColors;
	public Material platformMaterial;

	private int currentSkyColorIndex=0;
	public Color[] skyColors;
	public Material skyMaterial;

	private float colorSkyTime;
	Sprite spriteSample;
	float colorPlatformsTime;
	Transform balloon;

	float oldBallonX;
	float balloonXDelta;
	List<GameObject> platforms = new List<GameObject> ();
	Camera cam;
	int platformCreated;
	Transform startPoint;


	void Start ()
	{
		random = new System.Random(GameStatic.RND_SEED);
	}

	public void Init ()
	{

		GameObject startPlatform =(GameObject)Instantiate (Resources.Load ("Platforms/PlatformStart", typeof(GameObject)));
		startPlatform.transform.parent = transform;
		startPoint = startPlatform.transform.Find ("startPoint");
		startPlatform.transform.localPosition = Vector3.zero;
		startPlatform.name = "PlatformStart";
		lastEndPoint = startPlatform.transform.Find ("endPoint");


		platforms.Add (startPlatform);
		cam = GameObject.Find ("Main Camera").GetComponent<Camera> ();



		Debug.Log ("daily checkpoint : " + GameStatic.GetDailyCheckpoint ());
		// Resuming builds inactive platforms up to the checkpoint, then adds one normal platform
		// beyond it.
		if (GameStatic.GetDailyCheckpoint () > 0) {
			BuildToCheckpoint ();
			AddPlatform ();

		} else {
			AddPlatform ();

			AddPlatform ();



		}

	}

	void BuildToCheckpoint(){
	



		float checkPointX = GameStatic.GetDailyCheckpoint ();


		// Adds platforms with their checkpoints deactivated until the chain's end passes the saved
		// x.
		while (lastEndPoint.position.x < checkPointX ) {
		
			GameObject g = AddPlatform (false);
			Debug.Log ("building to checkpoint : " + g.name);

		
		}


		float dx = startPoint.transform.localPosition.x;
		Debug.Log ("dx 1 = " + dx);



		Vector3 pos = startPoint.position;

		// Moves startPoint so it keeps its offset from the start platform. With a checkpoint of
		// 300 and a local x of 2, it lands at 298.
		pos.x = GameStatic.GetDailyCheckpoint () - dx;

		startPoint.position = pos;







	}


	/// <summary>
	/// Afterwards Init must run before the next Update or AddPlatform, since both read
	/// lastEndPoint.
	/// </summary>
	public void Clear ()
	{



		for (int i = 0; i < platforms.Count; i++) {

            Destroy (platforms [i]);


		}

		platforms = new List<GameObject>();
		lastEndPoint = null;


	}


    

	GameObject AddPlatform (bool checkPointIsActive = true)
	{
		// Next's upper bound is exclusive, so 23 platforms give ids 0 to 22. The id is drawn even
		// when a checkpoint is placed, so the random sequence does not depend on where checkpoints
		// fall.
		int platformId = random.Next(0,totalPlatforms);
		if(onlyTestPlatform){
			platformId = testPlatformID;
		}
		string platformSampleName = "Platforms/Platform"+platformId;

		//check for check point
		if ((platformCreated+1) % checkPointInterval == 0) {
			platformSampleName = "Platforms/Checkpoint";

			nextCheckpointChange++;
			if(nextCheckpointChange == 2){
				nextCheckpointChange = 0;
				checkPointInterval++;
			}
		}
		



		GameObject g = (GameObject)Instantiate (Resources.Load (platformSampleName, typeof(GameObject)));


		g.transform.parent = transform;
		g.transform.position = lastEndPoint.position;

		// Every prefab needs an endPoint child, which becomes the anchor for the next platform.
		lastEndPoint = g.transform.Find ("endPoint");

		// Checkpoints built during a rebuild are deactivated and named Checkpoint. Every other
		// instance is named Platform plus the drawn id.
		if(platformSampleName == "Platforms/Checkpoint" && !checkPointIsActive){
			g.transform.Find("checkpoint").GetComponent<Checkpoint>().Deactivate();
			g.name = "Checkpoint";
		}else
			g.name = "Platform" + platformId;

		platforms.Add (g);
		platformCreated++;

		ClearLastPlatform ();
		return g;

	}
		int nextCheckpointChange = 0;
	void ClearLastPlatform ()
	{

		// Keeps at most five platforms, destroying the oldest one first.
		if (platforms.Count > 5) {

			Destroy (platforms [0].gameObject);
			platforms.RemoveAt (0);
		}
	}

	void Update ()
	{


		float d = (lastEndPoint.position.x - cam.transform.position.x);


		// Adds at most one platform per frame while the chain ends less than 30 units ahead of the
		// camera.
		if (d < 30) {

			AddPlatform ();
		}






	}

	public string GetBalloonPlatformName (GameObject balloon)
	{

		float balloonX = balloon.transform.position.x;


		for (int i = 0; i < platforms.Count; i++) {
			
			// Each platform spans from its own x to its endPoint's x. It returns undefined when
			// the balloon lies outside every platform still kept.
			if (platforms [i].transform.position.x <= balloonX) {
			
				if (platforms [i].transform.Find ("endPoint").position.x >= balloonX) {
				
					return platforms [i].name;
				}
			}
		
		}
		return "undefined";


	}

	void CalculatePlatformDistance ()
	{


		RaycastHit2D hit = Physics2D.Raycast (balloon.transform.position + (Vector3.down * 1.1f), -Vector2.up);
	
		// The target size is 10 plus 30% of the ground distance below a point 1.1 units under the
		// balloon, so a distance of 20 gives 16. The size moves 1% toward the target per call.
		float s = (10 + hit.distance * 0.3f);
		cam.orthographicSize = Mathf.Lerp(cam.orthographicSize,s,0.01f);

	}

	void UpdatePlatformColor ()
	{

		Color colorA = platformColors [currentPlatformColorIndex];
		int colorBIndex = currentPlatformColorIndex + 1;
		if (colorBIndex == platformColors.Length)
			colorBIndex = 0;
		Color colorB = platformColors [colorBIndex];


		Color lerpColor = Color.Lerp (colorA, colorB, colorPlatformsTime);
		platformMaterial.SetColor ("_Color", lerpColor);
		// The 0.1 factor means 10 units of travel finish one blend, ten times faster than the sky
		// in GameManager.
		colorPlatformsTime += balloonXDelta * 0.1f;


		if (colorPlatformsTime >= 1) {
			colorPlatformsTime = 0;
			currentPlatformColorIndex++;

			if (currentPlatformColorIndex >= platformColors.Length) {
				currentPlatformColorIndex = 0;
			}
		}
	}

		void UpdateSkyColor ()
	{


		Color colorA = skyColors [currentSkyColorIndex];
		int colorBIndex = currentSkyColorIndex + 1;
		if (colorBIndex == skyColors.Length)
			colorBIndex = 0;
		Color colorB = skyColors [colorBIndex];



		Color lerpColor = Color.Lerp (colorA, colorB, colorSkyTime);
		skyMaterial.SetColor ("_Color", lerpColor);
		// Same wrap-around blend as the platform colour, also completing every 10 units of travel.
		colorSkyTime += balloonXDelta * 0.1f;


		if (colorSkyTime >= 1) {
			colorSkyTime = 0;
			currentSkyColorIndex++;

			if (currentSkyColorIndex >= skyColors.Length) {
				currentSkyColorIndex = 0;
			}
		}

	}

}

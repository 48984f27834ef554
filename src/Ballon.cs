/*
 * Player balloon: Update turns Fire1 press and release into isButtonDown and drives the gas sound
 * from it. FixedUpdate eases a movement vector toward upVector while the button is held, or toward
 * downVector after release. It then moves the rigidbody by that vector and passes its x to
 * ParallaxItem.SPEED. Both steps depend on GameStatic.isPlaying; when it is false the body turns
 * kinematic and the parallax stops. Triggers change the wind force or fire platform activators,
 * and hitting a Rock hands the collision to GameManager.GameOver.
 */
using UnityEngine;

public class Ballon : MonoBehaviour {
	public Vector3 upVector = new Vector3(7f,8f,0f);
	public Vector3 downVector = new Vector3(5f,-5f, 0f);
	
	public float smoothUp = 0.018f;
	public float smoothDown = 0.3f;

	public float maxAcceleration = 2f;
	public float accelerationSpeed = 0.01f;
	
	private Vector3 currentVector = Vector3.zero;
	public bool isButtonDown = false;

	private bool isOnPlatform = false;
	
	private Rigidbody2D rb;
	private ConstantForce2D cf;
	private GameManager gameManager;

	private float currentAcceleration = 0f;

	public AudioSource gazSound;
	
	// Use this for initialization
	void Start () {
		rb = GetComponent<Rigidbody2D> ();
		cf = GetComponent <ConstantForce2D> ();
		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager>();

		gazSound = GetComponent<AudioSource> ();
		gazSound.volume = 0.4f;
	}
	
	// Update is called once per frame
	void Update () {
		CheckTouchScreen ();

		// The sound restarts at pitch 0.9 on each new press, and stops on release or when play
		// ends.
		if (GameStatic.isPlaying && isButtonDown && ! gazSound.isPlaying ) {
			gazSound.pitch = 0.9f;
			gazSound.Play();
		}
		else if ( !isButtonDown && gazSound.isPlaying ) {
			gazSound.Stop ();
		}
		else if ( !GameStatic.isPlaying && gazSound.isPlaying ) {
			gazSound.Stop();
		}

		if ( GameStatic.isPlaying && isButtonDown && gazSound.isPlaying ) {
			// Pitch closes 3% of its gap to 1.2 each frame, so 0.9 becomes 0.909 after one frame.
			gazSound.pitch = Mathf.Lerp(gazSound.pitch,1.2f, .03f);
		}
	}

	void FixedUpdate() {
		if (! GameStatic.isPlaying) {
			rb.isKinematic = true;
			ParallaxItem.SPEED = 0;

			return;
		}
		else{
			rb.isKinematic = false;
		}

		Vector3 playerPos = transform.position;

		if (isButtonDown) {
			// Each step closes 1.8% of the gap to upVector, so x goes from 0 to 0.126 on the first
			// step; acceleration closes 1% of its gap to maxAcceleration.
			currentVector = Vector3.Lerp(currentVector, upVector, smoothUp);
			currentAcceleration = Mathf.Lerp(currentAcceleration, maxAcceleration, accelerationSpeed);
		}
		else {
			currentVector = Vector3.Lerp(currentVector, downVector, smoothDown);
			// Releasing the button drops the multiplier straight back to 1 instead of easing it
			// down.
			currentAcceleration = 1f;
		}
		
		ParallaxItem.SPEED = currentVector.x;
		rb.MovePosition(playerPos + currentVector * Time.deltaTime * currentAcceleration);
		rb.MovePosition(playerPos + currentVector * currentAcceleration * 0.02f);
	}

	void OnTriggerEnter2D(Collider2D other) {
		Debug.Log ("trigger enter");
		if (other.tag == "wind") {
			cf.relativeForce = new Vector2( -0.5f,0f);
		}
		else if ( other.tag == "Activator" ) {
			other.GetComponent<PlatformActivator>().Activate();
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.tag == "wind") {
			cf.relativeForce = new Vector2( 0.2f,0f);
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		Debug.Log ("collision enter : " + coll.gameObject.name +"  " + coll.contacts.Length);
		switch (coll.gameObject.tag) {
		case "Rock" :
			gameManager.GameOver(coll);
			break;
		case "Base" :
			break;
		default :
			return;
		}
	}

	void CheckTouchScreen() {
		if (! isButtonDown && Input.GetButtonDown("Fire1")) {
			isButtonDown = true;
		}
		else if (isButtonDown && Input.GetButtonUp("Fire1")) {
			isButtonDown = false;
		}
	}
}

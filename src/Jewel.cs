/*
 * A collectible jewel. When a collider tagged Balloon enters its trigger, it calls
 * GameManager.IncJewel, which respects the jewel cap, then plays a sound and destroys itself.
 */
using UnityEngine;

public class Jewel : MonoBehaviour {

	GameManager gameManager;

	void Start () {

        gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

	}
	
	void OnTriggerEnter2D(Collider2D other) {



		if (other.tag == "Balloon") {

			gameManager.IncJewel ();


			Debug.Log ("colliding !! Balloon");

			SoundManager.PlayJewel ();

			Destroy (this.gameObject);
		
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}

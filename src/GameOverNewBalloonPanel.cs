/*
 * A MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class GameOverNewBalloonPanel : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	
	}
}

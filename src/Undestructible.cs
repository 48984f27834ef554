/*
 * Keeps this game object alive across scene loads once Start runs.
 */
using UnityEngine;

public class Undestructible : MonoBehaviour {
	
	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}
}

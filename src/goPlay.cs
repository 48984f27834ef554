/*
 * Loads the scene named prehome as soon as this object starts.
 */
using UnityEngine;

public class goPlay : MonoBehaviour {

	void Start () {
	Application.LoadLevel("prehome");
	}
	
	void Update () {
	
	}
}

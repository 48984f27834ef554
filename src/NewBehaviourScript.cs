/*
 * A component whose Start and Update bodies are empty, so attaching it has no effect.
 */
using CotcSdk;
using SmartLocalization;

using UnityEngine;

public class NewBehaviourScript : MonoBehaviour { 
	void Start () {
	
	}
	
	void Update () {
	
	}
}

using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;

/// <summary>
/// No behaviour of its own; opened and closed by name around ad and invite calls.
/// </summary>
public class LoadingPanel : UIBase {

	// Use this for initialization
	void Start () {
	}

    public LoadingPanel()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}

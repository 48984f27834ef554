using UnityEngine;
using System.Collections.Generic;


public class Initializer : MonoBehaviour
{
	/// <summary>
	/// Name of the level to redirect to once init complete.
	/// </summary>
	public string levelToRedirect = "home";

	private Dictionary<IInitializer, string> componentStatus = new Dictionary<IInitializer, string>();
	
	// if true, display of the status info
	public bool displayStatusInfo = false;

	IInitializer[] components;
	int componentIndex = 0;

	void Awake()
	{
		// Kept alive across the LoadLevel at the end of the chain.
		DontDestroyOnLoad(gameObject);
	}

	// Begin the initialization with the first component
	void Start()
	{
		// limit the framerate to avoid 100% CPU usage
		Application.targetFrameRate = 60;
		
		// get all the initializer components of this gameobject
		components = GetComponents<IInitializer>();

		for (int i = 0; i < components.Length; ++i)
		{
			componentStatus.Add(components[i], "waiting");
		}
		// first component & start

		IInitializer component = components[componentIndex];
		// Start assumes at least one IInitializer on this GameObject.
		componentStatus[component] = "initializing";
		PLog.Log(component.GetName() + " initializing");
		component.Initialize(OnComponentInitialized);
	}


	/// <summary>
	/// Item initialized callback. Call the next.
	/// </summary>
	private void OnComponentInitialized(bool success)
	{
		// Components run strictly in order. Each must invoke the callback exactly once, or the
		// chain stalls or skips a component.
		IInitializer initializer = components[componentIndex];
		if (success)
		{
			componentStatus[initializer] = "success";
			PLog.Log(initializer.GetName() + " succeed");
		}
		else
		{
			componentStatus[initializer] = "fail";
			PLog.Log(initializer.GetName() + " fail");
		}

		// next component
		componentIndex++;

		// no more components to init -> load main level
		if (componentIndex >= components.Length)
		{
			// A failed component does not stop the chain. The level loads after the last one
			// either way.
			Application.LoadLevel(levelToRedirect);
		}
		else
		{
			initializer = components[componentIndex];
			componentStatus[initializer] = "initializing";
			PLog.Log(initializer.GetName() + " initializing");
			initializer.Initialize(OnComponentInitialized);
		}
	}



	/// <summary>
	/// Displays the status info on left corner
	/// </summary>
	private void OnGUI()
	{
		if (!displayStatusInfo)
			return;
		string s = string.Empty;
		foreach (KeyValuePair<IInitializer, string> component in componentStatus)
		{
			// Shows each component's own GetStatus, not the value kept in componentStatus.
			s += component.Key.GetName() + "  -  " + component.Key.GetStatus() + "\n";
		}
		GUI.Label(new Rect(10, 10, 200, 200), s);
	}
}

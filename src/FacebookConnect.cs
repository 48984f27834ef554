using UnityEngine;
using CotcSdk;

/// <summary>
/// Component with empty lifecycle methods; it does nothing yet.
/// </summary>
public class FacebookConnect : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
			
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}

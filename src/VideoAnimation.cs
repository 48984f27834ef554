using UnityEngine;
using DG.Tweening;

public class VideoAnimation : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Pulses the scale between 0.95 and 1.05.
		transform.localScale = Vector3.one * (Mathf.Cos(Time.timeSinceLevelLoad * 7) * 0.05f + 1f);
	}
}

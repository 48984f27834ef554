using UnityEngine;

/// <summary>
/// Bobs the item vertically around its starting position.
/// </summary>
public class FacebookBalloonAnimation : MonoBehaviour
{
	private Vector3 startPosition;
	private float k; 
	private float amp;

	// Use this for initialization
	void Start()
	{
		startPosition = transform.localPosition;	
		// A random phase and amplitude keep several copies from moving in step.
		k = Random.Range(0f, 7f);
		amp = Random.Range(6f, 16f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = startPosition;
		pos.y += Mathf.Cos(k + Time.timeSinceLevelLoad) * amp;
		transform.localPosition = pos;
	}
}

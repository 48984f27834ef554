using UnityEngine;

/// <summary>
/// Alpha pulses between 0.3 and 0.7 with a random phase.
/// </summary>
public class LosangeParticle : MonoBehaviour
{
	float k;
	CanvasGroup cg;
	// Use this for initialization
	void Start ()
	{
		cg = GetComponent<CanvasGroup>();
		k = Random.Range(0f, 6.28f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		cg.alpha = Mathf.Cos(k + Time.timeSinceLevelLoad * 3.5f) * 0.2f + 0.5f;
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives the star a new random colour every half second.
/// </summary>
public class RateStarAnimation : MonoBehaviour
{
	private Image star;
	private float elapsed;

	// Use this for initialization
	void Start ()
	{
		star = GetComponent<Image>();	
	}
	
	// Update is called once per frame
	void Update ()
	{
		elapsed += Time.deltaTime;
		if (elapsed > 0.5f) {
			elapsed = 0;
			star.color = new Color(Random.value, Random.value, Random.value, 1f);
		}
	}
}

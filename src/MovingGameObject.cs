using UnityEngine;

/// <summary>
/// Platform that stays still until its PlatformActivator sets isMovingPlatform, then moves by
/// moveVector per second.
/// </summary>
public class MovingGameObject : MonoBehaviour {
	public bool isMovingPlatform = false;
	public Vector3 moveVector = new Vector3(0f, 2f, 0f);

	void Update () {
		if (isMovingPlatform) {
			transform.position += moveVector * Time.deltaTime;
		}
	}
}

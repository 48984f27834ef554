using UnityEngine;

/// <summary>
/// Shakes the camera around its position at the moment Shake is called, fading over one second.
/// </summary>
public class CameraShaker : MonoBehaviour {
	float shakingValue = 0.0f;
	Vector3 shakePosition;

	public void Shake() {
		shakingValue = 1f;
		shakePosition = transform.position;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (shakingValue > 0f) {
			shakingValue -= Time.deltaTime;
			Vector3 vec = shakePosition + Random.insideUnitSphere * shakingValue;
			// Z is pinned so the random offset never moves the camera in depth.
			vec.z = -10f;
			transform.position = vec;
		}
	}
}

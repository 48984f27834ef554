using UnityEngine;

/// <summary>
/// Records the balloon's x as the daily checkpoint the first time it passes.
/// </summary>
public class Checkpoint : MonoBehaviour {

	private bool isChecked = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Deactivate() {
		// Marks the checkpoint as already used so passing it plays nothing and saves nothing.
		isChecked = true;
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Balloon" && ! isChecked) {
			SoundManager.PlayCheckPoint();
			transform.Find("particle").gameObject.SetActive(true);
			GameStatic.SetDailyCheckpoint(transform.position.x);
			isChecked = true;
		}
	}
}

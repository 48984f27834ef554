using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class PlatformActivator : MonoBehaviour {
  public MovingGameObject platform;

	// Use this for initialization
	void Start () {
    BoxCollider2D c = GetComponent<BoxCollider2D>();
    // Forced to a trigger so objects pass through instead of colliding.
    c.isTrigger = true;
	}

  /// <summary>
  /// Starts the linked platform moving; nothing here stops it.
  /// </summary>
  public void Activate() {
    platform.isMovingPlatform = true;
  }
	
	// Update is called once per frame
	void Update () {
	}
}

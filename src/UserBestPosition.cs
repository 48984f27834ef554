/*
 * Drives a marker for a player's best result. Callers set its ID, thumbnail, score and slot
 * values, then call Animate. From then on, each physics step moves it right along a small cosine
 * wave until its x reaches the score. Its on-screen x is capped at a stop point worked out from
 * deltaX and count, and IncDeltaX lowers deltaX, which moves that point right. Two callbacks, each
 * used at most once, report when a balloon touches it and when it arrives.
 */
using UnityEngine;
using System;

public class UserBestPosition : MonoBehaviour {
  private string gamerID = string.Empty;
  private float score;
  private float deltaX;
  private float startY;
  private float count;

  private Vector3 currentPosition;

  private Action<UserBestPosition> targetCallback;
  private Action<UserBestPosition> pastCallback;

  private bool animating = false;

	void Start () {
    // The square stays hidden until the marker reaches its score.
    transform.Find("square").gameObject.SetActive(false);
	}

  public void SetThumb(Texture2D texture) {
    SpriteRenderer renderer = transform.Find("thumb").GetComponent<SpriteRenderer>();
    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 40);
    renderer.sprite = sprite;

    // With 40 pixels per unit the sprite is width/40 units wide, so scaling by 30/width makes it
    // 0.75 units on each side for any texture size.
    renderer.transform.localScale = new Vector3(30f / texture.width, 30f / texture.height, 1);
  }

  public void SetGamerID(string gamerID) {
    this.gamerID = gamerID;
  }

  public string GetGamerID() {
    return gamerID;
  }

  public void SetCount(float count) {
    this.count = count;
  }

  public void SetScore(float score) {
    this.score = score;
  }

  public void SetPastCallback(Action<UserBestPosition> pastCallback) {
    this.pastCallback = pastCallback;
  }

  public bool IsAnimating() {
    return animating;
  }

  public void Animate() {
    currentPosition = transform.position;
    startY = transform.position.y;
    animating = true;
  }

  public void IncDeltaX() {
    deltaX -= 1;
    count -= 1;
  }

  public void SetDeltaX(float deltaX, Action<UserBestPosition> targetCallback) {
    this.deltaX = deltaX;
    this.targetCallback = targetCallback;
  }

  void OnTriggerEnter2D(Collider2D other) {
    // This fires at most once, because the callback is cleared afterwards; no touch counts while
    // the marker is animating.
    if (other.tag == "Balloon" && !animating && pastCallback != null) {
      pastCallback(this);
      pastCallback = null;
    }
  }

  void FixedUpdate() {
    if (!animating) {
      return;
    }

    // Arrival is checked before moving: the step that finds x at or past the score stops the
    // animation, shows the square and fires the target callback once.
    if (transform.position.x >= score) {
      animating = false;
      transform.Find("square").gameObject.SetActive(true);
      if (targetCallback != null) {
        targetCallback(this);
      }
      targetCallback = null;
      return;
    }

    // Viewport fraction where the marker must stop. For example, deltaX 2 and count 4 give 0.7 - 2
    // × 0.075 = 0.55; deltaX 0 gives 0.7.
    float stopPosition = 0.7f - (deltaX * (0.3f / count));
    currentPosition.x += 0.17f;
    currentPosition.y = Mathf.Cos(currentPosition.x * 0.5f) * 0.1f + startY;

    if (Camera.main.WorldToViewportPoint(currentPosition).x > stopPosition) {
      // Clamps x to the stop point, then recomputes y so the marker stays on the same wave.
      currentPosition.x = Camera.main.ViewportToWorldPoint(Vector3.right * stopPosition).x;
      currentPosition.y = Mathf.Cos(currentPosition.x * 0.5f) * 0.1f + startY;
    }
    
    transform.position = currentPosition;
  }
}

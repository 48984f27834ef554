/*
 * Moves an object left every frame by a shared static speed times its own ratio. Once its right
 * edge passes just left of zero, it jumps back to a fixed local x. In the editor, gizmos outline
 * its size and its repop line.
 */
using UnityEngine;

public class ParallaxItem : MonoBehaviour {

  public static float SPEED;
  public float speedRatio = 1;
  public Vector2 size = Vector2.zero;
  public float repopX;

  private Vector2 scaledSize;
  private float scaledRepopX;

	void Awake () {
    // Only the x scale is applied, to both width and height.
    scaledSize = (size * transform.localScale.x);
    scaledRepopX = (repopX * transform.localScale.x) - scaledSize.x / 2;
	}
	
	void Update () {
    transform.Translate(Vector3.left * SPEED * Time.deltaTime * speedRatio);
    // The right edge is the position plus half the scaled width. For example, width 0.4 at x -0.45
    // gives -0.25, which is below -0.2, so the object is moved back.
    if ((transform.localPosition.x + scaledSize.x / 2f) < -0.2f) {
      Vector3 newPos = new Vector3(0.678f, transform.localPosition.y, 0);
      transform.localPosition = newPos;
    }
	}

  void OnDrawGizmos() {
    Gizmos.color = Color.green;
    Vector3 dimens = new Vector3(size.x, size.y, 0);
    Gizmos.DrawWireCube(transform.position, dimens);

    Gizmos.color = Color.red;
    
    Gizmos.DrawLine(new Vector3(repopX, transform.position.y - size.y / 2, 0), new Vector3(repopX, transform.position.y + size.y / 2, 0));
  }
}

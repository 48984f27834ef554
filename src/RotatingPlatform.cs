/*
 * Turns a 2D rigidbody by a fixed number of degrees each physics step, so the spin rate follows
 * the fixed timestep.
 */
using UnityEngine;

public class RotatingPlatform : MonoBehaviour {
  public float speed;

  private float rot;
  private Rigidbody2D rb;

  void Awake() {
    rb = GetComponent<Rigidbody2D>();
  }

	void Start () {
	}
	
	void FixedUpdate () {
    rot += speed;

    rb.MoveRotation(rot);
	}
}

/*
 * Loops an object named Sphere through four stages: a 3-second bounce from the origin to (5,0,0),
 * a 2-second pause, an eased move to (0,-5,0), and an eased move back, then restarts.
 */
using UnityEngine;
using tweeny;

public class TweenyTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Transform sphere = GameObject.Find("Sphere").transform;

		Tweeny.Create().Tween(3, (time) => {
			
			sphere.position = Vector3.Lerp(Vector3.zero, Vector3.right * 5, Tweeny.BounceIn(time));
		}).Delay(2).Tween(1, (time) => {
			
			sphere.position = Vector3.Lerp(Vector3.right * 5, Vector3.down * 5, Tweeny.EaseOut(time));
		}).Tween(1, (time) => {
			
			sphere.position = Vector3.Lerp(Vector3.down * 5, Vector3.zero, Tweeny.EaseIn(time));
		}).Event((queue) => {
			
			// Restarting here means the queue's final clear step is never reached.
			queue.Restart ();
		}).Begin();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

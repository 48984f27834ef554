/*
 * A MonoBehaviour that drives every started TweenyQueue from its Update and supplies easing curves
 * that map 0–1 progress to 0–1 output. Create reuses the first Tweeny found in the scene or builds
 * a new object for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using tweeny;

namespace tweeny {
	public class Tweeny: MonoBehaviour {

		List<TweenyQueue> queues = new List<TweenyQueue>();
		
		
		public static float EaseIn (float time) {
			// Starts slow and ends fast: 0 maps to 0 and 1 maps to 1.
			return 1 - Mathf.Sin(Mathf.PI / 2 * (1 - time));
		}

		public static float EaseOut (float time) {
			return Mathf.Sin(Mathf.PI / 2 * time);
		}

		public static float BounceIn (float time) {
			return BounceLogic(time);
		}

		public static float BounceOut (float time) {
			return 1-BounceLogic(1-time);
		}

		private static float BounceLogic(float val) {
			if (val < 0.363636f) {
				val = 7.5625f * val * val;
			} else if (val < 0.727272f) {
				float n1 = 7.5625f;
				float tmp = val - 0.545454f;
				val = n1 * tmp * tmp+3f/4f;

			} else if (val < 0.90909f) {
				float n2 = 7.5625f;
				float tmp = val - 0.818181f;
				val = n2 * tmp * tmp+15f/16f;
			} else {
				float n3 = 7.5625f;
				// Each band is a parabola. At 1, tmp is about 0.0455, giving about 0.0156 + 63/64,
				// which is 1.
				float tmp = val - 0.9545454f;

				val = n3 * tmp * tmp+63f/64f;
			}
			return val;
		}





		public static TweenyQueue Create () {
			
			Tweeny tweenyManager = GameObject.FindObjectOfType<Tweeny>();

			if (tweenyManager == null) {
				GameObject go = new GameObject();
				go.name = "tweenyManager";
				tweenyManager = go.AddComponent<Tweeny>();
			}

			TweenyQueue queue = new TweenyQueue(tweenyManager);

			return queue;
		}

		public static TweenyQueue Create (System.Action init) {

			// init runs before a manager is looked up or created.
			init();
			return Create();

			
		}

		public void AddQueue (TweenyQueue queue) {
			this.queues.Add(queue);
		}
	

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {

			for(int i = 0; i < queues.Count; i++) {
				TweenyQueue queue = queues[i];

				if (queue.clearOnNextPass) {
					// Stepping i back keeps the next queue from being skipped after the removal.
					queues.RemoveAt(i);
					i--;
					continue;
				} else {
					queue.IncTime(Time.deltaTime);
				}

				
			}

		}
	}
}

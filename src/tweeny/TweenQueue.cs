/*
 * Holds an ordered list of tween, delay and event steps and advances through them by elapsed time.
 * Builder calls append steps. Begin adds a closing clear step, rewinds, and hands the queue to the
 * Tweeny manager, whose Update feeds IncTime each frame. Reaching the clear step flags the queue
 * for removal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace tweeny {
	public class TweenyStep {
		public string type = string.Empty;
		public float duration;
		public Action<float> onStep;
		public Action<TweenyQueue> evt;
		

		public TweenyStep () {}
	}

	public class TweenyQueue  {
		List<TweenyStep> steps = new List<TweenyStep>();
		TweenyStep currentStep;
		int currentStepIndex;
		float timeInStep;
		Tweeny tweenyManager;

		internal bool clearOnNextPass;

		public TweenyQueue (Tweeny tweenyManager) {
			this.tweenyManager = tweenyManager;
		}

		public TweenyQueue Tween (float duration, Action<float> onStep) {
			TweenyStep step = new TweenyStep();
			step.type = "tween";
			step.duration = duration;
			step.onStep = onStep;

			steps.Add(step);

			return this;
		}

		public TweenyQueue Delay (float duration) {
			TweenyStep step = new TweenyStep();
			step.type = "delay";
			step.duration = duration;

			steps.Add(step);

			return this;
		}

		public TweenyQueue Event (Action<TweenyQueue> callback) {
			TweenyStep step = new TweenyStep();
			step.type = "event";
			step.evt = callback;
		

			steps.Add(step);

			return this;
		}

		public TweenyQueue Begin () {
			

			TweenyStep clear = new TweenyStep();
			clear.type = "clear";
			
			steps.Add(clear);

			currentStep = steps[0];
			currentStepIndex = 0;
			timeInStep = 0;

			tweenyManager.AddQueue(this);


			return this;
		}

		public void Restart () {
			currentStep = steps[0];
			currentStepIndex = 0;
			timeInStep = 0;
		}

		internal void IncTime(float time) {
			this.timeInStep += time;

			// Clamped so that a frame overshoot lands exactly on the step's end, which the
			// equality check below needs; for example, 0.9 + 0.3 on a 1-second step gives 1.
			if (this.timeInStep > currentStep.duration) {
				this.timeInStep = currentStep.duration;
			}

			if (this.currentStep.type == "tween") {
				// Passes the progress as a fraction from 0 to 1.
				this.currentStep.onStep(this.timeInStep / currentStep.duration);
			} else if (this.currentStep.type == "delay") {
				// nothing ...
			} else if (this.currentStep.type == "event") {
				// Event steps have duration 0, so they fire once and the check below advances past
				// them, unless the callback has rewound via Restart.
				this.currentStep.evt(this);
			} else if (this.currentStep.type == "clear") {
				this.clearOnNextPass = true;
			}

			if (this.timeInStep == this.currentStep.duration && !this.clearOnNextPass) {
				this.currentStepIndex ++;
				this.currentStep = steps[this.currentStepIndex];
				this.timeInStep = 0;
			}

		}


	}


}

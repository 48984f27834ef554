/*
 * Holds a single result and the callbacks for it. Success or Fail either calls the registered
 * handler or, if none is set yet, stores the result so that a later OnSuccess or OnFail delivers
 * it at once. After any delivery, Clear drops every callback, stored result and timer, so the
 * object resolves again only once new handlers are set. An optional one-shot timer calls the
 * timeout handler with the promise itself.
 */
using UnityEngine;
using System;
using System.Timers;

namespace elvevo.pPromize {
	public class PPromize {

		string name = string.Empty;

		System.Action<object> successCallback;
		System.Action<object> failCallback;

		private bool callSuccess;
		private bool callFail;
		private object successResultObject;
		private object failResultObject;

		System.Timers.Timer timer;

		double timeoutSeconds = 10;
		bool waitForTimeout;
		Action<object> timeoutCallback;

		public PPromize () {}

		public PPromize (string name) {
			PLog.Log("creating promize : " + name);
			this.name = name;
		}

		public void Success (object result) {

			if (this.successCallback == null) {
			
				this.callSuccess = true;
				this.successResultObject = result;
				return;
			}
			
			PLog.Log("Promize success : " + name);

			if (this.successCallback != null) {
				this.successCallback(result);
			}

			// Clearing also discards the fail handler and stops the timer, so a later Fail is
			// buffered until OnFail is called again.
			this.Clear();
		}

		public PPromize OnSuccess (Action<object> successCallback) {

			this.successCallback = successCallback;

			if (this.callSuccess) {

				PLog.Log("Promize pre-success : " + name);

				this.successCallback(this.successResultObject);

				this.Clear();
			}

			return this;
		}

		public PPromize OnTimeout (double timeoutSeconds, Action<object> timeoutCallback) {
			this.timeoutSeconds = timeoutSeconds;
			this.timeoutCallback = timeoutCallback;
			return this;
		}

		public PPromize StartTimeout () {

			// Unless OnTimeout was called first, no timer starts.
			if (this.timeoutCallback == null) {
				return this;
			}

			timer = new System.Timers.Timer();
			// The interval is in milliseconds, so 2.5 seconds gives 2500.
			timer.Interval = this.timeoutSeconds * 1000;
			// Elapsed runs on a thread-pool thread, not on Unity's main thread.
			timer.Elapsed += (object source, System.Timers.ElapsedEventArgs args) => {
				PLog.Log("Promize timeout : " + name);

				// The timeout callback receives the promise itself, not a result. It is read once, as a
				// promise completing meanwhile clears it.
				Action<object> callback = timeoutCallback;
				if (callback != null) {
					callback(this);
				}

				this.Clear();
			};
			// One-shot: the timer fires at most once.
			timer.AutoReset = false;
			timer.Enabled = true;

			return this;
		}

		public void Fail (object result) {
			if (this.failCallback == null) {
			
				this.callFail = true;
				this.failResultObject = result;
				
				return;
			}

			PLog.Log("Promize fail : " + name);

			if (this.failCallback != null) {
				this.failCallback(result);
			}

			this.Clear();
		}

		public PPromize OnFail (System.Action<object> failCallback) {

			this.failCallback = failCallback;

			if (this.callFail) {

				PLog.Log("Promize pre-fail : " + name);

				this.failCallback(this.failResultObject);

				this.Clear();
			}

			return this;
		}

		/// <summary>
		/// Resets callbacks, buffered results, flags and the timer; the name and timeout length
		/// stay as they are.
		/// </summary>
		void Clear() {
			this.failCallback = null;
			this.successCallback = null;
			this.successResultObject = null;
			this.failResultObject = null;

			this.callFail = false;
			this.callSuccess = false;
			this.waitForTimeout = false;

			this.timeoutCallback = null;

			if (this.timer != null) {
				
				this.timer.Enabled = false;
				this.timer.Stop();
				this.timer = null;
			}
		}
	}

}

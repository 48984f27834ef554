using UnityEngine;
using System;
using System.Collections.Generic;



namespace elvevo.chain {
	class Chain {

		public string debugName = string.Empty;
		private Chain child;
		

		private Action todo;
		private System.Timers.Timer retryTimer;
		private Dictionary<string, object> datasStored = new Dictionary<string, object>();

		public Chain root;
		public Chain parent;
		public int todoCount;

		public bool verbose;
		
		Action<object> cutAction;
		Action<object> nextAction;

		public Chain () {
			this.root = this;
			this.parent = null;
		}

		public Chain (string debugName) {
			this.debugName = debugName;
			this.root = this;
			this.parent = null;
		}

		public Chain Child () {

			// Appends at the tail, not under this node: calling c.Child() twice on root c gives
			// c→a→b, with b.parent being a.
			Chain lastParent = GetLastChild();

			Chain res = new Chain();
			res.root = this.root;
			res.parent = lastParent;
			lastParent.child = res;

			return res;
		}

		public Chain GetLastChild () {
			if (this.child == null) {
				return this;
			}

			return child.GetLastChild();
		}

		public Chain Child (string debugName) {
			Chain res = this.Child();
			res.debugName = debugName;
			return res;
		}


		public void Todo( Action todo){
			this.todoCount++;
			this.todo = todo;
		}

		public void Begin () {
			Log("starting todo");
			this.todo();
		}

		public void DoNext () {
			DoNext(null);
		}

		public void DoNext (object args) {
			Log("call do next");
			if (this.nextAction != null) {
				this.nextAction(args);
			}

			if (this.child != null && this.child.todo != null) {
				this.child.Begin();
			}
		}

		public void Retry () {
			Log("retrying");
			this.todo();
		}

		public void RetryIn (long seconds) {
			Log("wait for timeout");
			// System.Timers raises Elapsed on a thread-pool thread, so the retried action runs off
			// Unity's main thread.
			retryTimer = new System.Timers.Timer();
			retryTimer.Interval = seconds * 1000;
			retryTimer.Elapsed += (object source, System.Timers.ElapsedEventArgs args) => {
				
				Log("retrying");
				this.todoCount++;
				this.todo();
			};
			retryTimer.AutoReset = false;
			retryTimer.Enabled = true;

		}

		public void Cut (object args) {
			Log("cutted");
			if (this.cutAction != null) {
				this.cutAction(args);
			}
		}

		public void Cut () {
			Cut(null);
		}

		public Chain OnCut (Action<object> cutAction) {
			this.cutAction = cutAction;
			return this;
		}

		public Chain OnNext (Action<object> nextAction) {
			this.nextAction = nextAction;
			return this;
		}

		private void Log (string msg) {

			// Logging needs both a debug name on this node and verbose set on the root.
			if (debugName != string.Empty && this.root.verbose) {
				PLog.Log("CHAIN " + debugName + " : " + msg);
			}

		}


		public void  StoreData(string id, object value) {
			this.datasStored[id] = value;
		}

		public object GetStoredData(string id) {
			if (this.datasStored.ContainsKey(id)) {
				return this.datasStored[id];
			}

			// A missing id throws rather than returning null.
			throw new System.Exception("no data stored for " + id);
		}
	}


	
}

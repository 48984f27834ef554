// Stand-in for the Clan of the Cloud SDK and server: promises, errors and logging.
using System;
using System.Collections.Generic;

namespace CotcSdk
{
	public enum ErrorCode
	{
		FailedSocialRequest,
		SocialNetworkError,
		ServerError,
		NetworkError
	}

	public class CotcException : Exception
	{
		public ErrorCode ErrorCode { get; private set; }
		public int HttpStatusCode { get; private set; }

		public CotcException(ErrorCode code, string message, int httpStatusCode = 0) : base(message)
		{
			ErrorCode = code;
			HttpStatusCode = httpStatusCode;
		}
	}

	public static class Common
	{
		public static void Log(string text)
		{
			UnityEngine.Debug.Log("[CotC] " + text);
		}

		public static void LogWarning(string text)
		{
			UnityEngine.Debug.LogWarning("[CotC] " + text);
		}

		public static void LogError(string text)
		{
			UnityEngine.Debug.LogError("[CotC] " + text);
		}
	}

	public class ExceptionEventArgs : EventArgs
	{
		public Exception Exception { get; private set; }

		public ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}
	}

	// Raised when a failure reaches a Done with no Catch before it, or a callback throws.
	public static class Promise
	{
		public static event EventHandler<ExceptionEventArgs> UnhandledException;

		internal static void Report(Exception e)
		{
			var handler = UnhandledException;
			if (handler != null)
			{
				handler(null, new ExceptionEventArgs(e));
			}
			else
			{
				Common.LogError("Unhandled promise exception: " + e);
			}
		}

		// Runs a callback; what it throws is reported.
		internal static void Guard(Action callback)
		{
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}
	}

	// Settled once; callbacks added after settling run at once, on the caller's thread.
	public class Promise<T>
	{
		readonly object sync = new object();
		int state;
		T value;
		Exception error;
		bool handled;
		List<Action> waiting = new List<Action>();

		public Promise<T> Then(Action<T> action)
		{
			var next = new Promise<T>();
			When(delegate
			{
				if (state == 2)
				{
					next.Settle(2, default(T), error, handled);
					return;
				}
				try
				{
					action(value);
				}
				catch (Exception e)
				{
					next.Reject(e);
					return;
				}
				next.Resolve(value);
			});
			return next;
		}

		public Promise<T> Catch(Action<Exception> handler)
		{
			var next = new Promise<T>();
			When(delegate
			{
				if (state == 1)
				{
					next.Resolve(value);
					return;
				}
				Promise.Guard(() => handler(error));
				next.Settle(2, default(T), error, true);
			});
			return next;
		}

		public void Done(Action<T> action)
		{
			When(delegate
			{
				if (state == 2)
				{
					if (!handled)
					{
						Promise.Report(error);
					}
					return;
				}
				Promise.Guard(() => action(value));
			});
		}

		public void ForwardTo(Promise<T> other)
		{
			When(delegate
			{
				if (state == 1)
				{
					other.Resolve(value);
				}
				else
				{
					other.Reject(error);
				}
			});
		}

		public void Resolve(T result)
		{
			Settle(1, result, null, false);
		}

		public void Reject(Exception e)
		{
			Settle(2, default(T), e, false);
		}

		public void PostResult(T result)
		{
			Resolve(result);
		}

		public void PostResult(ErrorCode code, string message)
		{
			Reject(new CotcException(code, message));
		}

		void When(Action action)
		{
			lock (sync)
			{
				if (state == 0)
				{
					waiting.Add(action);
					return;
				}
			}
			action();
		}

		void Settle(int newState, T result, Exception e, bool isHandled)
		{
			List<Action> toRun;
			lock (sync)
			{
				if (state != 0)
				{
					return;
				}
				state = newState;
				value = result;
				error = e;
				handled = isHandled;
				toRun = waiting;
				waiting = null;
			}
			foreach (Action a in toRun)
			{
				a();
			}
		}
	}
}

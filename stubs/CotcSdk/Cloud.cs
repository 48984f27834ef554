// Stand-in for the Clan of the Cloud SDK and server: the game object, the cloud (login, ping) and the
// in-memory server that keeps its data in the JSON file named by COTC_DATA_FILE.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace CotcSdk
{
	public enum LoginNetwork
	{
		Facebook,
		GameCenter,
		GooglePlayGames
	}

	// The component a scene holds to reach the server; its Update delivers events to running loops.
	public class CotcGameObject : UnityEngine.MonoBehaviour
	{
		Cloud cloud;

		public Promise<Cloud> GetCloud()
		{
			var p = new Promise<Cloud>();
			try
			{
				Server.Load();
			}
			catch (Exception e)
			{
				p.Reject(new CotcException(ErrorCode.ServerError, "Cannot read the server data: " + e.Message, 500));
				return p;
			}
			if (cloud == null)
			{
				cloud = new Cloud();
			}
			p.Resolve(cloud);
			return p;
		}

		void Update()
		{
			DomainEventLoop.PollAll();
		}
	}

	// Given to Cloud.HttpRequestFailedHandler when a request cannot reach the server's storage.
	public class HttpRequestFailedEventArgs
	{
		internal int retryDelay = -1;

		public object UserData { get; set; }

		public void RetryIn(int milliseconds)
		{
			retryDelay = Math.Max(0, milliseconds);
		}

		public void Abort()
		{
			retryDelay = -1;
		}
	}

	public class Cloud
	{
		public Action<HttpRequestFailedEventArgs> HttpRequestFailedHandler { get; set; }

		// "utc" is this machine's UTC clock, written without a zone so DateTime.TryParse keeps the value.
		public Promise<Done> Ping()
		{
			return Server.Request(this, false, delegate
			{
				Bundle b = Bundle.CreateObject();
				b["utc"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
				return new Done(b);
			});
		}

		// The same network and id always give the same gamer; preventRegistration refuses a new one.
		public Promise<Gamer> Login(LoginNetwork network, string networkId, string networkSecret, bool preventRegistration = false, Bundle additionalOptions = null)
		{
			return Server.Request(this, true, delegate
			{
				if (string.IsNullOrEmpty(networkId))
				{
					throw new CotcException(ErrorCode.ServerError, "Missing id for network " + network, 400);
				}
				string id = Server.FindByNetwork(network, networkId);
				if (id == null)
				{
					if (preventRegistration)
					{
						throw new CotcException(ErrorCode.ServerError, "No gamer for " + network + " id " + networkId, 400);
					}
					id = Server.NewGamer(networkId);
					Server.Gamers[id].Obj("networks")[network.ToString()] = networkId;
				}
				return new Gamer(this, id, Server.Gamers[id]["secret"]);
			});
		}

		public Promise<Gamer> LoginAnonymously()
		{
			return Server.Request(this, true, delegate
			{
				string id = Server.NewGamer("Guest");
				return new Gamer(this, id, Server.Gamers[id]["secret"]);
			});
		}

		public Promise<Gamer> ResumeSession(string gamerId, string gamerSecret)
		{
			return Server.Request(this, false, delegate
			{
				Server.Auth(gamerId, gamerSecret);
				return new Gamer(this, gamerId, gamerSecret);
			});
		}
	}

	// The server's state: one Bundle, saved whole to the data file after each change.
	internal static class Server
	{
		internal static readonly object Sync = new object();
		static Bundle data = Bundle.CreateObject();
		static string file;

		internal static Bundle Gamers
		{
			get { return data.Obj("gamers"); }
		}

		internal static Bundle Boards
		{
			get { return data.Obj("leaderboards"); }
		}

		internal static string Domain(string domain)
		{
			return string.IsNullOrEmpty(domain) ? "private" : domain;
		}

		internal static void Load()
		{
			lock (Sync)
			{
				file = Path.GetFullPath(Environment.GetEnvironmentVariable("COTC_DATA_FILE") ?? "cotc-server.json");
				data = File.Exists(file) ? Bundle.FromJson(File.ReadAllText(file)) : Bundle.CreateObject();
			}
		}

		internal static void Save()
		{
			File.WriteAllText(file, data.ToJson(true));
		}

		// A file next to the data file for a gamer's binary key.
		internal static string BinaryPath(string gamerId, string domain, string key)
		{
			string name = Path.GetFileName(file) + "." + gamerId + "." + domain + "." + key + ".bin";
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				name = name.Replace(c, '_');
			}
			return Path.Combine(Path.GetDirectoryName(file), name);
		}

		internal static string NewGamer(string displayName)
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 24);
			Bundle g = Gamers.Obj(id);
			g["secret"] = Guid.NewGuid().ToString("N");
			g.Obj("profile")["displayName"] = displayName;
			g["created"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			return id;
		}

		internal static string FindByNetwork(LoginNetwork network, string networkId)
		{
			foreach (string id in Gamers.Keys)
			{
				if (Gamers[id]["networks"].GetString(network.ToString()) == networkId)
				{
					return id;
				}
			}
			return null;
		}

		// The gamer's data when the id is known and the secret matches.
		internal static Bundle Auth(string gamerId, string secret)
		{
			if (string.IsNullOrEmpty(gamerId) || !Gamers.Has(gamerId))
			{
				throw new CotcException(ErrorCode.ServerError, "Unknown gamer " + gamerId, 401);
			}
			Bundle g = Gamers[gamerId];
			if (g.GetString("secret") != secret)
			{
				throw new CotcException(ErrorCode.ServerError, "Bad secret for gamer " + gamerId, 401);
			}
			return g;
		}

		internal static GamerInfo Info(string gamerId)
		{
			Bundle b = Bundle.CreateObject();
			b["gamer_id"] = gamerId;
			b["profile"] = Gamers[gamerId]["profile"];
			return new GamerInfo(b);
		}

		// Runs a request on the state under the lock and answers it. A storage failure (IOException)
		// goes to the cloud's HttpRequestFailedHandler: RetryIn tries again later, Abort fails the request.
		internal static Promise<T> Request<T>(Cloud cloud, bool change, Func<T> operation)
		{
			var p = new Promise<T>();
			var failure = new HttpRequestFailedEventArgs();
			Action attempt = null;
			bool done = false;
			T result = default(T);
			attempt = delegate
			{
				try
				{
					lock (Sync)
					{
						if (!done)
						{
							result = operation();
							done = true;
						}
						if (change)
						{
							Save();
						}
					}
				}
				catch (CotcException e)
				{
					p.Reject(e);
					return;
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
				{
					failure.retryDelay = -1;
					if (cloud.HttpRequestFailedHandler != null)
					{
						cloud.HttpRequestFailedHandler(failure);
					}
					if (failure.retryDelay < 0)
					{
						p.Reject(new CotcException(ErrorCode.NetworkError, "Request failed: " + e.Message));
					}
					else
					{
						Task.Delay(failure.retryDelay).ContinueWith(t => attempt());
					}
					return;
				}
				catch (Exception e)
				{
					p.Reject(new CotcException(ErrorCode.ServerError, "Server error: " + e.Message, 500));
					return;
				}
				p.Resolve(result);
			};
			attempt();
			return p;
		}
	}
}

// Stand-in for the Clan of the Cloud SDK and server: a logged-in gamer and what he does on the server
// (profile, properties, binary keys, account links, friends, events, leaderboards).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CotcSdk
{
	public class Gamer
	{
		internal readonly Cloud Cloud;

		public string GamerId { get; private set; }
		public string GamerSecret { get; private set; }

		internal Gamer(Cloud cloud, string gamerId, string gamerSecret)
		{
			Cloud = cloud;
			GamerId = gamerId;
			GamerSecret = gamerSecret;
		}

		public GamerProfileMethods Profile { get { return new GamerProfileMethods(this); } }
		public GamerProperties Properties { get { return new GamerProperties(this, null); } }
		public GamerCommunity Community { get { return new GamerCommunity(this, null); } }
		public GamerAccountMethods Account { get { return new GamerAccountMethods(this); } }
		public GamerVfs GamerVfs { get { return new GamerVfs(this, null); } }
		public GamerScores Scores { get { return new GamerScores(this, null); } }

		public DomainEventLoop StartEventLoop(string domain = null)
		{
			return new DomainEventLoop(this, Server.Domain(domain));
		}

		// A request made as this gamer: his session must still be valid.
		internal Promise<T> Request<T>(bool change, Func<Bundle, T> operation)
		{
			return Server.Request(Cloud, change, () => operation(Server.Auth(GamerId, GamerSecret)));
		}

		internal static Done Ok()
		{
			Bundle b = Bundle.CreateObject();
			b["done"] = true;
			return new Done(b);
		}
	}

	// What the methods of a gamer kept per domain share: the gamer and the domain ("private" when none is given).
	public class DomainMethods
	{
		internal readonly Gamer gamer;
		internal readonly string domain;

		internal DomainMethods(Gamer gamer, string domain)
		{
			this.gamer = gamer;
			this.domain = Server.Domain(domain);
		}
	}

	public class GamerProfileMethods
	{
		readonly Gamer gamer;

		internal GamerProfileMethods(Gamer gamer)
		{
			this.gamer = gamer;
		}

		public Promise<GamerProfile> Get()
		{
			return gamer.Request(false, g => new GamerProfile(g.Obj("profile")));
		}

		// Sets the given fields and keeps the others.
		public Promise<Done> Set(Bundle data)
		{
			return gamer.Request(true, g =>
			{
				Bundle profile = g.Obj("profile");
				foreach (string key in data.Keys)
				{
					profile[key] = data[key].Clone();
				}
				return Gamer.Ok();
			});
		}
	}

	// Key/value properties per domain: gamers/<id>/properties/<domain>/<key>.
	public class GamerProperties : DomainMethods
	{
		internal GamerProperties(Gamer gamer, string domain) : base(gamer, domain)
		{
		}

		public GamerProperties Domain(string domain)
		{
			return new GamerProperties(gamer, domain);
		}

		// Answers { key: value }, or an empty object when the key was never set.
		public Promise<Bundle> GetKey(string key)
		{
			return gamer.Request(false, g =>
			{
				Bundle values = g["properties"][domain];
				Bundle b = Bundle.CreateObject();
				if (values.Has(key))
				{
					b[key] = values[key].Clone();
				}
				return b;
			});
		}

		public Promise<Done> SetKey(string key, Bundle value)
		{
			return gamer.Request(true, g =>
			{
				g.Obj("properties").Obj(domain)[key] = value == null ? null : value.Clone();
				return Gamer.Ok();
			});
		}
	}

	// Binary keys per domain: the bytes go to a file next to the data file, the key keeps its file:// address.
	public class GamerVfs : DomainMethods
	{
		internal GamerVfs(Gamer gamer, string domain) : base(gamer, domain)
		{
		}

		public GamerVfs Domain(string domain)
		{
			return new GamerVfs(gamer, domain);
		}

		public Promise<Done> SetKeyBinary(string key, byte[] binaryData)
		{
			return gamer.Request(true, g =>
			{
				string path = Server.BinaryPath(gamer.GamerId, domain, key);
				File.WriteAllBytes(path, binaryData ?? new byte[0]);
				string url = "file://" + path;
				g.Obj("binaries").Obj(domain)[key] = url;
				Bundle b = Bundle.CreateObject();
				b["done"] = true;
				b["getURL"] = url;
				return new Done(b);
			});
		}
	}

	// Links network ids to the gamer; an id already held by another gamer is refused.
	public class GamerAccountMethods
	{
		readonly Gamer gamer;

		internal GamerAccountMethods(Gamer gamer)
		{
			this.gamer = gamer;
		}

		public Promise<Done> Link(LoginNetwork network, string networkId, string networkSecret)
		{
			return gamer.Request(true, g => AddNetwork(g, network, networkId));
		}

		// Also a plain link here: the game converts gamers that logged in on another network.
		public Promise<Done> Convert(LoginNetwork network, string networkId, string networkSecret)
		{
			return gamer.Request(true, g => AddNetwork(g, network, networkId));
		}

		Done AddNetwork(Bundle g, LoginNetwork network, string networkId)
		{
			if (string.IsNullOrEmpty(networkId))
			{
				throw new CotcException(ErrorCode.ServerError, "Missing id for network " + network, 400);
			}
			string owner = Server.FindByNetwork(network, networkId);
			if (owner != null && owner != gamer.GamerId)
			{
				throw new CotcException(ErrorCode.ServerError, network + " id " + networkId + " already belongs to another gamer", 400);
			}
			g.Obj("networks")[network.ToString()] = networkId;
			return Gamer.Ok();
		}
	}

	public class SocialNetworkFriend
	{
		internal readonly string Id;

		public SocialNetworkFriend(string id, string firstName, string lastName, string name)
		{
			Id = id;
		}
	}

	public class SocialNetworkFriendResponse
	{
		internal SocialNetworkFriendResponse()
		{
		}
	}

	// Messages of a push notification, by language.
	public class PushNotification
	{
		internal readonly Bundle Data = Bundle.CreateObject();

		public PushNotification Message(string language, string text)
		{
			Data[language] = text;
			return this;
		}
	}

	// Friends per domain (gamers/<id>/friends/<domain>/<friendId> = true) and events sent to gamers.
	public class GamerCommunity : DomainMethods
	{
		internal GamerCommunity(Gamer gamer, string domain) : base(gamer, domain)
		{
		}

		public GamerCommunity Domain(string domain)
		{
			return new GamerCommunity(gamer, domain);
		}

		public Promise<NonpagedList<GamerInfo>> ListFriends(bool filterBlacklisted = false)
		{
			return gamer.Request(false, g =>
			{
				var list = new List<GamerInfo>();
				foreach (string id in g["friends"][domain].Keys)
				{
					if (Server.Gamers.Has(id))
					{
						list.Add(Server.Info(id));
					}
				}
				return new NonpagedList<GamerInfo>(list);
			});
		}

		// With automatching, gamers known on the network by one of these ids become friends of this gamer.
		public Promise<SocialNetworkFriendResponse> ListNetworkFriends(LoginNetwork network, List<SocialNetworkFriend> friends, bool automatching = false)
		{
			return gamer.Request(automatching, g =>
			{
				foreach (SocialNetworkFriend f in friends)
				{
					string id = Server.FindByNetwork(network, f.Id);
					if (automatching && id != null && id != gamer.GamerId)
					{
						g.Obj("friends").Obj(domain)[id] = true;
						Server.Gamers[id].Obj("friends").Obj(domain)[gamer.GamerId] = true;
					}
				}
				return new SocialNetworkFriendResponse();
			});
		}

		// Queues the event for the gamer's loop in this domain: gamers/<to>/events/<domain>[].
		public Promise<Done> SendEvent(string gamerId, Bundle eventData, PushNotification notification = null)
		{
			return gamer.Request(true, g =>
			{
				if (string.IsNullOrEmpty(gamerId) || !Server.Gamers.Has(gamerId))
				{
					throw new CotcException(ErrorCode.ServerError, "Unknown gamer " + gamerId, 404);
				}
				Bundle message = Bundle.CreateObject();
				message["type"] = "user";
				message["from"] = gamer.GamerId;
				message["to"] = gamerId;
				message["event"] = eventData == null ? Bundle.CreateObject() : eventData.Clone();
				if (notification != null)
				{
					message["osn"] = notification.Data.Clone();
				}
				message["time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
				Server.Gamers[gamerId].Obj("events").Arr(domain).Add(message);
				return Gamer.Ok();
			});
		}
	}

	public class EventLoopArgs
	{
		public Bundle Message { get; private set; }

		internal EventLoopArgs(Bundle message)
		{
			Message = message;
		}
	}

	// Takes the events queued for its gamer in its domain, each frame (CotcGameObject.Update), once
	// something listens to ReceivedEvent.
	public class DomainEventLoop
	{
		static readonly List<DomainEventLoop> running = new List<DomainEventLoop>();
		readonly Gamer gamer;
		readonly string domain;

		public event Action<DomainEventLoop, EventLoopArgs> ReceivedEvent;

		internal DomainEventLoop(Gamer gamer, string domain)
		{
			this.gamer = gamer;
			this.domain = domain;
			lock (running)
			{
				running.Add(this);
			}
		}

		public void Stop()
		{
			lock (running)
			{
				running.Remove(this);
			}
		}

		internal static void PollAll()
		{
			List<DomainEventLoop> loops;
			lock (running)
			{
				loops = new List<DomainEventLoop>(running);
			}
			foreach (DomainEventLoop loop in loops)
			{
				loop.Poll();
			}
		}

		void Poll()
		{
			var handler = ReceivedEvent;
			if (handler == null)
			{
				return;
			}
			var messages = new List<Bundle>();
			lock (Server.Sync)
			{
				Bundle g = Server.Gamers[gamer.GamerId];
				if (g.GetString("secret") != gamer.GamerSecret || !g["events"].Has(domain))
				{
					return;
				}
				List<Bundle> queue = g["events"][domain].AsArray();
				if (queue.Count == 0)
				{
					return;
				}
				messages.AddRange(queue);
				queue.Clear();
				try
				{
					Server.Save();
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
				{
					Common.LogWarning("Cannot save the server data: " + e.Message);
				}
			}
			foreach (Bundle m in messages)
			{
				Promise.Guard(() => handler(this, new EventLoopArgs(m)));
			}
		}
	}

	public enum ScoreOrder
	{
		HighToLow,
	}

	public class PostedGameScore
	{
		internal PostedGameScore()
		{
		}
	}

	public class Score
	{
		public long Value { get; private set; }
		public GamerInfo GamerInfo { get; private set; }

		internal Score(long value, GamerInfo info)
		{
			Value = value;
			GamerInfo = info;
		}
	}

	// Leaderboards per domain and board: leaderboards/<domain>/<board> = { order, scores: { gamerId: { score, info, time } } }.
	public class GamerScores : DomainMethods
	{
		internal GamerScores(Gamer gamer, string domain) : base(gamer, domain)
		{
		}

		public GamerScores Domain(string domain)
		{
			return new GamerScores(gamer, domain);
		}

		// Keeps the gamer's best score by the board's order (set by its first post), or this one when forceSave.
		public Promise<PostedGameScore> Post(long score, string board, ScoreOrder order, string scoreInfo = null, bool forceSave = false)
		{
			return gamer.Request(true, g =>
			{
				Bundle b = Server.Boards.Obj(domain).Obj(board);
				if (!b.Has("order"))
				{
					b["order"] = order.ToString();
				}
				Bundle scores = b.Obj("scores");
				bool high = b.GetString("order") == ScoreOrder.HighToLow.ToString();
				if (forceSave || !scores.Has(gamer.GamerId) || (high ? score > (long)scores[gamer.GamerId]["score"] : score < (long)scores[gamer.GamerId]["score"]))
				{
					Bundle entry = Bundle.CreateObject();
					entry["score"] = score;
					entry["info"] = scoreInfo;
					entry["time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
					scores[gamer.GamerId] = entry;
				}
				return new PostedGameScore();
			});
		}

		// Scores of the gamer and his friends in this domain, best first.
		public Promise<NonpagedList<Score>> ListFriendScores(string board)
		{
			return gamer.Request(false, g =>
			{
				Bundle b = Server.Boards[domain][board];
				Bundle scores = b["scores"];
				var ids = new List<string>(g["friends"][domain].Keys);
				ids.Add(gamer.GamerId);
				var list = new List<Score>();
				foreach (string id in ids)
				{
					if (scores.Has(id) && Server.Gamers.Has(id))
					{
						list.Add(new Score(scores[id]["score"], Server.Info(id)));
					}
				}
				bool high = b.GetString("order", ScoreOrder.HighToLow.ToString()) == ScoreOrder.HighToLow.ToString();
				list.Sort((x, y) => high ? y.Value.CompareTo(x.Value) : x.Value.CompareTo(y.Value));
				return new NonpagedList<Score>(list);
			});
		}
	}
}

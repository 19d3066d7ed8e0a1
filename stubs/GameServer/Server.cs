// The game server stand-in (a plain stand-in, not the real server): HTTP routes, files and the web
// socket on one loopback address, answering from the state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using LitJson;

namespace GameServer
{
	/// <summary>
	/// One request: its path without slashes at the ends, its form and query fields, its player.
	/// </summary>
	public class Req
	{
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public Player P;
		public string Base;

		public string Str(string key) { string v; return Form.TryGetValue(key, out v) ? v : ""; }
		public int Int(string key) { int v; int.TryParse(Str(key), out v); return v; }
	}

	/// <summary>
	/// Handlers run one at a time under lock(this); lock the server too when reading its state from
	/// another thread.
	/// </summary>
	public partial class Server
	{
		public const int PlanetCount = 10, MaxTili = 50, Recover = 5, RegenSeconds = 1800, WheelSlots = 10, DeviceAccounts = 5;
		public const long FbReward = 100000, WantedMoney = 300000;
		public const double RepairRate = 0.5;
		// The client signs its Facebook fields with this key (Config.UserDataKey).
		public const string UserDataKey = "UserDataKey";

		public readonly string BaseUrl;
		public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
		public readonly Dictionary<string, Order> Orders = new Dictionary<string, Order>();
		public readonly List<Bounty> Bounties = new List<Bounty>();
		public readonly List<Req> Requests = new List<Req>();
		public readonly Dictionary<string, Func<Req, object>> Routes = new Dictionary<string, Func<Req, object>>();
		// Paths answered without a signed-in player.
		public readonly HashSet<string> Open = new HashSet<string>();
		public Random Rng = new Random();
		// Added to the clock, so tests can move time on (energy, daily bonus, pets, mines).
		public long TimeOffset;
		// The app version offered by appUpdate/check/, and the lowest one that may still play.
		public string Version = "1.0.0", MinVersion = "0.0.0";

		HttpListener listener;
		readonly Dictionary<int, WebSocket> sockets = new Dictionary<int, WebSocket>();
		int nextUid = 10001, nextId = 1;

		public long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimeOffset; } }
		public long Day { get { return Now / 86400; } }

		public Server(string host = "127.0.0.1", int port = 8765)
		{
			BaseUrl = "http://" + host + ":" + port + "/";
			AddGameRoutes();
			AddPlayRoutes();
			AddSocialRoutes();
			AddShopRoutes();
			AddMoreRoutes();
			string[] names = { "Ann", "Bob", "Cid", "Dee", "Eve" };
			for (int i = 0; i < names.Length; i++)
			{
				Player b = NewPlayer("bot:" + (i + 1), names[i]);
				b.Bot = true;
				b.Guide = 0;
				b.SiteUid = "bot" + (i + 1);
				b.Island = 1 + i % 3;
				b.Head = 2 + i;
				b.Money = 50000 * (i + 2);
				b.Shield = i % 2;
				for (int k = 0; k < 5; k++) b.Levels[k] = 1 + (i + k) % 5;
			}
		}

		public void Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			listener.Close();
			lock (this)
			{
				foreach (WebSocket ws in sockets.Values) ws.Abort();
				sockets.Clear();
			}
		}

		/// <summary>
		/// Pays an unpaid order and delivers its goods; the only thing that pays one. Tests call it.
		/// </summary>
		public bool MarkPaid(string orderId)
		{
			lock (this)
			{
				Order o;
				Player p;
				if (!Orders.TryGetValue(orderId, out o) || o.Paid || !Players.TryGetValue(o.Uid, out p)) return false;
				o.Paid = true;
				Deliver(p, o.Pid, o.Src);
				Push(p, D("msgType", "AddAsset", "type", "pay", "reason", ""));
				return true;
			}
		}

		public void Route(string path, Func<Req, object> handler, bool open = false)
		{
			Routes[path] = handler;
			if (open) Open.Add(path);
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = await listener.GetContextAsync(); }
				catch { return; }
				_ = Task.Run(() => Handle(c));
			}
		}

		async Task Handle(HttpListenerContext c)
		{
			try
			{
				if (c.Request.IsWebSocketRequest)
				{
					await Socket(c);
					return;
				}
				var r = new Req { Path = c.Request.Url.AbsolutePath.Trim('/'), Base = "http://" + c.Request.Url.Authority + "/" };
				byte[] body;
				if (!Routes.ContainsKey(r.Path) && c.Request.HttpMethod == "GET")
				{
					lock (this)
					{
						Requests.Add(r);
						body = File(r);
					}
				}
				else
				{
					Add(r.Form, c.Request.Url.Query);
					using (var sr = new StreamReader(c.Request.InputStream)) Add(r.Form, sr.ReadToEnd());
					lock (this)
					{
						Requests.Add(r);
						// The time to the microsecond, so answers given one after another differ.
						body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(D("_d", Answer(r), "_t", (DateTime.UtcNow - DateTime.UnixEpoch).Ticks / 10 / 1e6 + TimeOffset)));
					}
					c.Response.ContentType = "application/json";
				}
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try { c.Response.StatusCode = 500; c.Response.Close(); } catch { }
			}
		}

		static void Add(Dictionary<string, string> form, string text)
		{
			var q = HttpUtility.ParseQueryString(text.TrimStart('?'));
			foreach (string k in q.AllKeys) if (k != null) form[k] = q[k];
		}

		object Answer(Req r)
		{
			Func<Req, object> h;
			if (!Routes.TryGetValue(r.Path, out h)) return Fail(-1);
			int uid;
			Player p;
			if (int.TryParse(r.Str("_uid"), out uid) && Players.TryGetValue(uid, out p) && p.Mtkey != "" && p.Mtkey == r.Str("_mtkey")) r.P = p;
			if (r.P == null && !Open.Contains(r.Path)) return Fail(-100);
			if (r.P != null) Regen(r.P);
			return h(r);
		}

		// ---------- web socket: login, heartbeat, pushes ----------
		async Task Socket(HttpListenerContext c)
		{
			WebSocket ws = (await c.AcceptWebSocketAsync(null)).WebSocket;
			int uid = 0;
			var buf = new byte[8192];
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					var text = new MemoryStream();
					WebSocketReceiveResult res;
					do
					{
						res = await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
						if (res.MessageType == WebSocketMessageType.Close)
						{
							await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
							return;
						}
						text.Write(buf, 0, res.Count);
					} while (!res.EndOfMessage);
					JsonData m = JsonMapper.ToObject(Encoding.UTF8.GetString(text.ToArray()));
					string type = m.Keys.Contains("msgType") ? m["msgType"].ToString() : "";
					lock (this)
					{
						var r = new Req { Path = "socket/" + type };
						foreach (string k in m.Keys) r.Form[k] = m[k] == null ? "" : m[k].ToString();
						Requests.Add(r);
						Player p;
						if (type == "login" && Players.TryGetValue(r.Int("uid"), out p) && p.Mtkey != "" && p.Mtkey == r.Str("mtkey"))
						{
							uid = p.Uid;
							sockets[uid] = ws;
							Send(ws, D("msgType", "LoginSucc"));
							p.King = King(p) == null ? 0 : King(p).Uid;
						}
						else if (type == "hb")
						{
							Send(ws, D("msgType", "hb", "time", Now));
							// A new richest player since the player was told: the wheel's cash king changes.
							Player k = Players.TryGetValue(uid, out p) ? King(p) : null;
							if (k != null && k.Uid != p.King)
							{
								p.King = k.Uid;
								Send(ws, D("msgType", "Cashking", "info", D("isChanged", 1, "name", k.Name, "money", k.Money), "stealTarget", D("cur_pic", k.Head, "fbpic", Pic(k, BaseUrl))));
							}
						}
					}
				}
			}
			catch (Exception) { }
			finally
			{
				lock (this) if (uid != 0 && sockets.ContainsKey(uid) && sockets[uid] == ws) sockets.Remove(uid);
			}
		}

		void Push(Player p, object msg)
		{
			WebSocket ws;
			if (sockets.TryGetValue(p.Uid, out ws)) Send(ws, msg);
		}

		static void Send(WebSocket ws, object msg)
		{
			byte[] b = Encoding.UTF8.GetBytes(JsonMapper.ToJson(msg));
			lock (ws)
			{
				try { ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }
				catch (Exception) { }
			}
		}

		// ---------- helpers ----------
		public static Dictionary<string, object> D(params object[] kv)
		{
			var d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
			return d;
		}

		public static Dictionary<string, object> Merge(Dictionary<string, object> d, params object[] kv)
		{
			foreach (var e in D(kv)) d[e.Key] = e.Value;
			return d;
		}

		public static Dictionary<string, object> Ok(params object[] kv)
		{
			var d = D(kv);
			d["ret"] = 0;
			return d;
		}

		public static Dictionary<string, object> Fail(int ret, params object[] kv)
		{
			var d = D(kv);
			d["ret"] = ret;
			return d;
		}

		public Player Get(int uid)
		{
			Player p;
			return Players.TryGetValue(uid, out p) ? p : null;
		}

		public Player NewPlayer(string key, string name)
		{
			var p = new Player { Uid = nextUid++, Key = key, Created = Now, LastRegen = Now, MineTime = Now };
			p.Name = string.IsNullOrEmpty(name) ? "Guest" + p.Uid : name;
			p.Msgs.Add(new Msg { Id = nextId++, Type = 102, Time = Now, Reward = 20000, Tili = 10 });
			Players[p.Uid] = p;
			return p;
		}

		public string NewId()
		{
			return (nextId++).ToString("x") + Rng.Next().ToString("x");
		}

		IEnumerable<Player> Others(Player p)
		{
			return Players.Values.Where(x => x != p);
		}

		// A Facebook player's friends: every other player with a Facebook id.
		public List<Player> Friends(Player p)
		{
			return p.SiteUid == "" ? new List<Player>() : Others(p).Where(x => x.SiteUid != "").ToList();
		}

		// The richest player other than p: the cash king of p's wheel.
		Player King(Player p)
		{
			return Others(p).Where(x => x.Money > 0).OrderByDescending(x => x.Money).FirstOrDefault();
		}

		string Pic(Player p, string b)
		{
			return p.SiteUid == "" ? "" : b + "pic/" + p.Uid + ".png";
		}

		public Dictionary<string, object> Info(Player p, string b)
		{
			return D("uid", p.Uid, "name", p.Name, "cur_pic", p.Head, "fbpic", Pic(p, b), "cur_flag", p.Flag, "star", p.Star, "siteuid", p.SiteUid);
		}

		public Dictionary<string, object> Planet(Player p)
		{
			return D("cur_planet", p.Island, "star", p.Star, "shield", p.Shield,
				"building", Enumerable.Range(0, 5).Select(i => D("lv", p.Levels[i], "st", p.Status[i])).ToList());
		}

		// An island as attack, steal and visit answers give it: the owner and the planet.
		public Dictionary<string, object> Island(Player p, string b)
		{
			var d = Info(p, b);
			d["planet"] = Planet(p);
			return d;
		}

		public static long Price(int island, int building, int level)
		{
			return 500L * island * (building + level);
		}

		public Dictionary<string, object> PlanetConfig(Player p)
		{
			return D("repairRate", RepairRate, "price", Enumerable.Range(0, 5).Select(b => Enumerable.Range(1, 5).Select(l => Price(p.Island, b, l)).ToArray()).ToList());
		}

		// ---------- wheel and energy ----------
		static readonly string[] SlotType = { "money", "fire", "money", "steal", "money", "money", "tili", "money", "shield", "money" };
		static readonly int[] SlotValue = { 1000, 1, 10000, 1, 2000, 5000, 10, 3000, 1, 20000 };
		static readonly int[] SlotWeight = { 20, 8, 4, 8, 14, 8, 8, 12, 8, 2 };

		public static string Slot(int i) { return SlotType[i]; }
		public static long SlotMoney(int i, Player p) { return SlotType[i] == "money" ? (long)SlotValue[i] * p.Island : SlotValue[i]; }

		// Picks a slot by weight, among those of the type asked for when there are any.
		int Spin(string must)
		{
			bool any = SlotType.Contains(must);
			return Pick(Enumerable.Range(0, WheelSlots).Select(i => any && SlotType[i] != must ? 0 : SlotWeight[i]).ToArray());
		}

		void Regen(Player p)
		{
			if (p.Tili >= MaxTili)
			{
				p.LastRegen = Now;
				return;
			}
			long n = (Now - p.LastRegen) / RegenSeconds;
			if (n <= 0) return;
			p.Tili = (int)Math.Min(MaxTili, p.Tili + n * Recover);
			p.LastRegen += n * RegenSeconds;
		}

		int NextRegen(Player p)
		{
			return p.Tili >= MaxTili ? 0 : (int)Math.Max(1, p.LastRegen + RegenSeconds - Now);
		}

		public Dictionary<string, object> Wheel(Player p, string b)
		{
			Player k = King(p);
			return D("maxTili", MaxTili, "tili", p.Tili, "recover", Recover, "time", NextRegen(p),
				"stealTarget", k == null ? (object)new object[0] : D("uid", k.Uid, "name", k.Name, "money", k.Money, "cur_pic", k.Head, "fbpic", Pic(k, b)),
				"info", Enumerable.Range(0, WheelSlots).Select(i => D("id", i + 1, "type", SlotType[i], "value", SlotMoney(i, p))).ToList());
		}

		// ---------- messages and rewards ----------
		public Msg AddMsg(Player to, int type, Player from)
		{
			var m = new Msg { Id = nextId++, Type = type, Time = Now };
			if (from != null)
			{
				m.Uid = from.Uid;
				m.Name = from.Name;
				m.Pic = from.Head;
				m.Fbpic = Pic(from, BaseUrl);
			}
			to.Msgs.Add(m);
			return m;
		}

		public Dictionary<string, object> Totals(Player p)
		{
			return Ok("money", p.Money, "tili", p.Tili, "tongjiling", p.Tongjiling);
		}

		// Stars passed by a change from oldStar, for the exceed notice: the (at most four) friends
		// just passed, then p; empty when none was passed.
		public List<object> Passed(Player p, int oldStar, string b)
		{
			var all = Friends(p).Concat(new[] { p }).OrderByDescending(x => x.Star).ToList();
			var passed = all.Where(f => f != p && f.Star >= oldStar && f.Star < p.Star).Take(4).ToList();
			if (passed.Count > 0) passed.Add(p);
			return passed.Select(f => (object)D("rank", all.IndexOf(f) + 1, "name", f.Name, "fbpic", Pic(f, b))).ToList();
		}

		// ---------- files: asset bundle config, CDN configs, placeholders ----------
		static readonly byte[] Placeholder = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

		byte[] File(Req r)
		{
			object json;
			switch (r.Path.Substring(r.Path.LastIndexOf('/') + 1))
			{
				case "bundles.json":
					json = D("manifest", "manifest", "update", D(), "island", Enumerable.Range(1, PlanetCount).Select(i => D("id", i, "name", "Island " + i,
						"island", "island_" + i + "-1", "ui_island", "ui_island_" + i + "-1", "wheel", "wheel_" + i + "-1", "map", "map_" + i + "-1", "shadowIndex", 0)).ToList());
					break;
				case "gold.json":
					json = D("open", MineOpen, "maxProduct", Enumerable.Range(1, PlanetCount).Select(a => Enumerable.Range(1, 5).Sum(l => Product(a, l))).ToList(),
						"island", Enumerable.Range(1, PlanetCount).ToDictionary(a => a.ToString(), a => (object)D("rate", MineRate, "product", Enumerable.Range(1, 5).Select(l => Product(a, l)).ToList())));
					break;
				case "pet.json":
					json = D("pets", Enumerable.Range(1, 3).ToDictionary(i => i.ToString(), i => (object)D("id", i, "maxTili", PetMax(i), "skills", new[] { i }, "feedItem", "petFeedTili")));
					break;
				case "feed.json":
					json = D("petFeedTili", D("id", 1, "name", "petFeedTili", "reward_value", FeedValue));
					break;
				case "skill.json":
					json = Enumerable.Range(1, 3).ToDictionary(i => i.ToString(), i => (object)D("id", i, "levels",
						Enumerable.Range(1, 5).Select(l => D("triggerPer", 1000 * l, "tiliPer", new[] { 10 * l, 20 * l })).ToList()));
					break;
				default:
					string assets = BundleAssets(r.Path.Substring(r.Path.LastIndexOf('/') + 1));
					return assets == null ? Placeholder : Encoding.UTF8.GetBytes(assets);
			}
			return Encoding.UTF8.GetBytes(JsonMapper.ToJson(json));
		}

		// An asset bundle is engine data: the engine stand-in reads one as the names of the assets
		// it holds, a line each (the island's buildings by slot_level_status, its land, shadow and
		// config and light maps; the upgrade pictures; the wheel's art; the map).
		static string BundleAssets(string bundle)
		{
			var names = new List<string>();
			if (bundle.StartsWith("island_"))
			{
				names.AddRange(new[] { "Land", "Shadow", "Config", "Lightmap-0_comp_light", "Lightmap-0_comp_dir" });
				for (int b = 1; b <= 5; b++) for (int l = 0; l <= 5; l++) for (int st = 0; st <= 2; st++) names.Add(b + "_" + l + "_" + st);
			}
			else if (bundle.StartsWith("ui_island_")) for (int b = 1; b <= 5; b++) for (int l = 1; l <= 5; l++) names.Add(b + "_" + l + "_0");
			else if (bundle.StartsWith("wheel_")) names.AddRange(new[] { "Decoration", "Texture", "Energy", "Pointer" });
			else if (bundle.StartsWith("map_")) names.Add("Map");
			else return null;
			return string.Join("\n", names);
		}
	}
}

// The game server stand-in (a plain stand-in, not the real server): friends and free spins, invites,
// rankings, bounties and the message centre.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		public const int SpinMax = 50;

		void AddSocialRoutes()
		{
			Route("userfriend/list", r => Ok("expire", 24, "max", SpinMax, "free", r.P.FreeDay != Day ? 1 : 0,
				"list", Friends(r.P).Select(f => Merge(Info(f, r.Base), "get", r.P.SpinFrom.Contains(f.Uid) ? 1 : 0, "send", Sent(r.P, f) ? 0 : 1)).ToList()));
			// Sends a free spin to each friend listed, once a day each.
			Route("userfriend/send", r =>
			{
				foreach (Player f in Friends(r.P).Where(f => Ids(r.Str("puid")).Contains(f.Uid) && !Sent(r.P, f)))
				{
					r.P.SentDay[f.Uid] = Day;
					f.SpinFrom.Add(r.P.Uid);
				}
				return Ok();
			});
			// Collects the spins sent by the friends listed (0 is the daily bonus spin), up to SpinMax a day.
			Route("userfriend/get", r =>
			{
				Player p = r.P;
				if (p.GotDay != Day)
				{
					p.GotDay = Day;
					p.GotCount = 0;
				}
				var succ = new List<int>();
				foreach (int id in Ids(r.Str("puid")))
				{
					if (p.GotCount >= SpinMax || (id == 0 ? p.FreeDay == Day : !p.SpinFrom.Remove(id))) continue;
					if (id == 0) p.FreeDay = Day;
					p.Tili++;
					p.GotCount++;
					succ.Add(id);
				}
				return Ok("succ", string.Join(",", succ), "tili", p.Tili);
			});
			// Friends by the island they are on, for the map.
			Route("userfriend/compare", r =>
			{
				var g = Friends(r.P).GroupBy(f => f.Island).ToDictionary(x => x.Key.ToString(), x => (object)x.Select(f => D("uid", f.Uid, "fbpic", Pic(f, r.Base))).ToList());
				return Ok("data", g.Count > 0 ? (object)g : new object[0]);
			});
			Route("userinvite/send", r =>
			{
				foreach (string id in r.Str("target").Split(',').Where(x => x != "")) r.P.Invited.Add(id);
				return Ok();
			});
			// The reward for inviting friends, once a day.
			Route("userinvite/sendReward", r =>
			{
				if (r.P.InviteAllDay == Day) return Fail(1);
				if (r.P.Invited.Count == 0) return Fail(-1);
				r.P.InviteAllDay = Day;
				r.P.Tili += 10;
				return Totals(r.P);
			});
			// The reward for an invited friend who joined (message 101), once.
			Route("userinvite/eachReward", r =>
			{
				Msg m = r.P.Msgs.FirstOrDefault(x => x.Type == 101 && x.Uid == r.Int("fuid"));
				if (m == null) return Fail(-1);
				Claim(r.P, m);
				return Totals(r.P);
			});
			Route("rank/get", r =>
			{
				Func<IEnumerable<Player>, object> rank = all =>
				{
					List<Player> l = all.OrderByDescending(x => x.Star).ThenBy(x => x.Uid).ToList();
					return D("list", l.Take(50).Select((x, i) => Merge(Info(x, r.Base), "rank", i + 1, "money", x.Money)).ToList(), "self", l.IndexOf(r.P) + 1);
				};
				return Ok("data", D("world", D("star", rank(Players.Values)), "friend", D("star", rank(Friends(r.P).Concat(new[] { r.P })))));
			});
			// Bad guys: players by the attacks and thefts they made, this week and in all.
			Route("tongji/list", r =>
			{
				Func<long, object> bad = since => Players.Values.Select(x => new { x, n = Players.Values.Sum(q => q.Msgs.Count(m => m.Uid == x.Uid && m.Type >= 2 && m.Type <= 5 && m.Time >= since)) })
					.Where(e => e.n > 0).OrderByDescending(e => e.n).Take(20).Select((e, i) => BadGuy(e.x, i + 1, e.n, r.Base, r.P)).ToList();
				var d = D("tongjiling", r.P.Tongjiling, "list", D("week", bad(Now - 7 * 86400), "total", bad(0)));
				Bounty on = Bounties.FirstOrDefault(w => w.Dst == r.P.Uid);
				if (on != null) d["beitongji"] = Merge(BadGuy(r.P, 0, 0, r.Base, r.P), "srcuid", on.Src, "srcname", Get(on.Src).Name);
				return Ok("data", d);
			});
			// A bounty costs one wanted token; whoever else hits the target collects it.
			Route("tongji/use", r =>
			{
				Player p = r.P, t = Get(r.Int("puid"));
				if (t == null || t == p) return Fail(-1);
				if (p.Tongjiling <= 0) return Fail(-2);
				if (Bounties.Any(w => w.Src == p.Uid && w.Dst == t.Uid)) return Fail(-3);
				p.Tongjiling--;
				Bounties.Add(new Bounty { Src = p.Uid, Dst = t.Uid, Time = Now });
				AddMsg(t, 7, p);
				foreach (Player f in Friends(p)) AddMsg(f, 9, p).TName = t.Name;
				return Ok("tongjiling", p.Tongjiling);
			});
			Route("tongji/get", r => Bounties.Any(w => w.Src == r.Int("srcuid") && w.Dst == r.Int("dstuid")) ? Ok() : Fail(-1));
			// type=auto gives only the messages not seen yet.
			Route("msgcenter/get", r =>
			{
				List<Msg> list = r.P.Msgs.Where(m => r.Str("type") != "auto" || !m.Seen).OrderByDescending(m => m.Id).Take(50).ToList();
				foreach (Msg m in list) m.Seen = true;
				return Ok("data", list.Select(m => D("id", m.Id, "type", m.Type, "uid", m.Uid.ToString(), "name", m.Name, "cur_pic", m.Pic, "fbpic", m.Fbpic,
					"time", Now - m.Time, "tName", m.TName, "buildingId", m.BuildingId, "money", m.Money, "reward", m.Reward, "tili", m.Tili,
					"tj", m.Type >= 2 && m.Type <= 5 && !Bounties.Any(w => w.Src == r.P.Uid && w.Dst == m.Uid) ? 1 : 0, "tjType", m.Type == 5 ? "steal" : "attack")).ToList());
			});
			Route("msgcenter/reward", r =>
			{
				Msg m = r.P.Msgs.FirstOrDefault(x => x.Type == 102 && x.Id == r.Int("id"));
				if (m == null) return Fail(-1);
				Claim(r.P, m);
				return Ok("data", Totals(r.P));
			});
		}

		bool Sent(Player p, Player f)
		{
			long d;
			return p.SentDay.TryGetValue(f.Uid, out d) && d == Day;
		}

		static List<int> Ids(string csv)
		{
			var l = new List<int>();
			foreach (string s in csv.Split(','))
			{
				int v;
				if (int.TryParse(s, out v)) l.Add(v);
			}
			return l;
		}

		// status: 1 the viewer may put a bounty on x, 2 the viewer's bounty is on x, 3 x is the viewer.
		Dictionary<string, object> BadGuy(Player x, int rank, int n, string b, Player viewer)
		{
			int status = x == viewer ? 3 : Bounties.Any(w => w.Src == viewer.Uid && w.Dst == x.Uid) ? 2 : 1;
			return D("uid", x.Uid, "name", x.Name, "head", x.Head, "cur_pic", Pic(x, b), "fbpic", Pic(x, b), "star", x.Star, "rank", rank, "attack", n, "status", status);
		}
	}
}

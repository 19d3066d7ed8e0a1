// The game server stand-in (a plain stand-in, not the real server): sign-in, update, bind, rewards,
// reports, the newbie guide and the settings paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		void AddGameRoutes()
		{
			Route("game/login", r =>
			{
				int type = r.Int("loginType");
				string dev = new[] { r.Str("deviceId"), r.Str("openudid"), r.Str("macAddr") }.FirstOrDefault(x => x != "" && x != "0");
				string fb = type == 1 ? FbId(r) : null;
				// QQ and WX players are known by their open id.
				string id = type == 1 ? fb : type == 0 ? dev : r.Str("openid") == "" ? null : r.Str("openid");
				if (id == null) return Fail(-1);
				string key = (type == 1 ? "fb:" : type == 0 ? "guest:" : "login" + type + ":") + id;
				Player p = Players.Values.FirstOrDefault(x => fb != null ? x.SiteUid == fb : x.Key == key);
				if (p == null)
				{
					// One device makes at most DeviceAccounts accounts.
					if (dev != null && Players.Values.Count(x => x.Device == dev) >= DeviceAccounts) return Fail(-10001);
					p = NewPlayer(key, r.Str("name"));
					p.Device = dev;
					if (fb != null)
					{
						p.SiteUid = fb;
						p.FbConnect = 1;
						p.Head = 0;
						Joined(p);
					}
				}
				p.Mtkey = NewId() + NewId();
				p.Skey = NewId();
				if (r.Str("deviceToken") != "") p.DeviceToken = r.Str("deviceToken");
				Regen(p);
				return Login(p, r.Base);
			}, true);
			Route("game/update", r => Ok("money", r.P.Money, "zhuanpan", Wheel(r.P, r.Base), "planet", Planet(r.P)));
			Route("game/bind", r =>
			{
				string fb = FbId(r);
				if (fb == null) return Fail(-1);
				Player q = Players.Values.FirstOrDefault(x => x.SiteUid == fb);
				if (q != null) return q == r.P ? Ok() : Fail(1);
				r.P.SiteUid = fb;
				r.P.Name = r.Str("name");
				r.P.FbConnect = 1;
				r.P.Head = 0;
				Joined(r.P);
				return Ok();
			});
			Route("ixneLix/set", r =>
			{
				r.P.Fpid = r.Str("fpid");
				return Ok();
			});
			// Gifts waiting for the player (the login's system_reward) are granted once.
			Route("reward/action", r =>
			{
				foreach (Msg m in r.P.Msgs.Where(m => m.Type == 102).ToList()) Claim(r.P, m);
				return Totals(r.P);
			});
			foreach (string path in new[] { "report/unity", "report/info", "report/token", "xinge/report" })
			{
				Route(path, r =>
				{
					if (r.Path == "report/token" && r.P != null) r.P.DeviceToken = r.Str("token");
					return Ok();
				}, true);
			}
			Route("appUpdate/check", r => Ok("version", Version, "minVersion", MinVersion, "newVersion", Version), true);
			Route("userinfo/update", r =>
			{
				r.P.Head = r.Int("cur_pic");
				return Ok();
			});
			Route("feedback/submit", r =>
			{
				r.P.Feedback.Add(new KeyValuePair<int, string>(0, r.Str("content")));
				return Ok();
			});
			Route("feedback/get", r => Ok("data", r.P.Feedback.AsEnumerable().Reverse().Take(Math.Max(1, r.Int("limit"))).Select(t => D("content", t.Value, "type", t.Key)).ToList()));
			// A code is another player's id; each player may use one, once.
			Route("code/reward", r =>
			{
				int uid;
				if (!int.TryParse(r.Str("code").Trim(), out uid)) return Fail(-3);
				Player q = Get(uid);
				if (q == null || q == r.P || q.Bot) return Fail(-1);
				if (r.P.Codes.Count > 0) return Fail(1);
				r.P.Codes.Add(q.Uid.ToString());
				r.P.Money += 50000;
				r.P.Tili += 10;
				return Ok("rewardDesc", "+50000 coins, +10 spins", "reward", D("money", 50000, "tili", 10));
			});
			Route("guideNew/process", r =>
			{
				Player p = r.P;
				// Only the final report carries the guide's results: money, energy, buildings.
				if (r.Form.ContainsKey("build") && p.Guide > 0)
				{
					long money;
					long.TryParse(r.Str("money"), out money);
					p.Money = Math.Max(0, Math.Min(money, p.GuideMax));
					p.Tili = Math.Max(0, Math.Min(r.Int("tili"), 2 * MaxTili));
					foreach (string[] f in r.Str("build").Split(',').Select(x => x.Split('_')).Where(f => f.Length == 3))
					{
						int k, lv;
						if (int.TryParse(f[1], out k) && int.TryParse(f[2], out lv) && k >= 1 && k <= 5) p.Levels[k - 1] = Math.Max(0, Math.Min(5, lv));
					}
					if (r.Str("name") != "") p.Name = r.Str("name");
					p.Head = r.Int("cur_pic");
					if (p.FbConnect == 1) p.FbConnect = 2;
					p.Guide = 0;
				}
				return Ok();
			});
			// The Facebook reward, once; the guide grants it itself.
			Route("guideNew/conn", r =>
			{
				if (r.P.FbConnect != 1) return Fail(-1);
				r.P.FbConnect = 2;
				r.P.Money += FbReward;
				r.P.Tili += 10;
				return Totals(r.P);
			});
			// Free energy for a guest at the guide's end, once.
			Route("guideLocal/freeEnergy", r =>
			{
				if (r.P.FreeEnergy) return Fail(-1);
				r.P.FreeEnergy = true;
				r.P.Tili += 10;
				return Ok("data", D("tili", r.P.Tili));
			});
		}

		// The Facebook id of a sign-in or bind form, when its signature checks out.
		string FbId(Req r)
		{
			string id = r.Str("siteuid");
			byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(id + "|" + r.Str("name") + "|" + r.Str("gender") + "|" + UserDataKey));
			return id != "" && r.Str("sig") == Convert.ToHexString(h).ToLower() ? id : null;
		}

		// A new Facebook player who was invited: the inviters hear of it and may claim a reward.
		void Joined(Player p)
		{
			foreach (Player q in Others(p).Where(q => q.Invited.Contains(p.SiteUid) && !q.Invitees.Contains(p.Uid)))
			{
				q.Invitees.Add(p.Uid);
				AddMsg(q, 101, p).Tili = 10;
			}
		}

		void Claim(Player p, Msg m)
		{
			p.Money += m.Reward;
			p.Tili += m.Tili;
			p.Msgs.Remove(m);
		}

		Dictionary<string, object> Login(Player p, string b)
		{
			var d = Ok("uid", p.Uid, "mtkey", p.Mtkey, "skey", p.Skey, "deviceToken", p.DeviceToken, "name", p.Name, "cur_pic", p.Head,
				"fbpic", Pic(p, b), "cur_flag", p.Flag, "guide", p.Guide, "money", p.Money, "shield", p.Shield, "planet", Planet(p),
				"planetCount", PlanetCount, "planetConfig", PlanetConfig(p), "starPreIsland", 30, "AssetBundles", "bundles.json",
				"goldConfig", "gold.json", "petConfig", "pet.json", "skillConfig", "skill.json", "propsConfig", "feed.json",
				"connectFbReward", p.FbConnect, "isCode", 1, "tongjiling", p.Tongjiling, "zhuanpan", Wheel(p, b), "tj", p.Tj,
				"APP_ROOT", b + "app/", "CDN_ROOT", b + "cdn/", "FEED_URL", "fanspage.html", "fbReward", FbReward,
				"BRODACAST_URL", new[] { "ws" + b.Substring(4) + "socket" }, "payHabbit", D("tili", 30, "type", "official", "payer", p.Payer ? 1 : 0));
			var acts = new List<object> { D("id", "olTime", "name", "olTime", "stay", 1, "content", OnlineNeed.ToString()),
				D("id", "loginReward", "name", "loginReward", "stay", 1) };
			if (p.SiteUid != "") acts.Add(D("id", "invite", "name", "invite", "stay", 1));
			long left = p.Created + 3 * 86400 - Now;
			// The client knows the first-pay offer by this name.
			if (!p.Payer && left > 0) acts.Add(D("id", "firstPay", "name", "首充", "expire", left));
			d["ACT_LIST"] = acts;
			if (p.Guide > 0) d["guideInfo"] = GuideInfo(p, b);
			var gifts = p.Msgs.Where(m => m.Type == 102).ToList();
			if (gifts.Count > 0) d["system_reward"] = D("reward", D("money", gifts.Sum(m => m.Reward), "tili", gifts.Sum(m => m.Tili)));
			if (Get(p.FireTarget) != null) d["fireTarget"] = FireTarget(p, Get(p.FireTarget), b);
			if (p.StealTargets != null) d["stealTarget"] = p.StealTargets.Select(u => Island(Get(u), b)).ToList();
			return d;
		}

		/// <summary>
		/// The newbie guide's 15 steps, which the client plays out itself (GuideServer): wheel prizes by
		/// slot, then the answers it gives for the attack, revenge and steal on computer-made players.
		/// </summary>
		List<object> GuideInfo(Player p, string b)
		{
			List<Player> bots = Players.Values.Where(x => x.Bot).ToList();
			int e = 20;
			long m = 0;
			Func<int, Dictionary<string, object>> spin = i =>
			{
				e += Slot(i) == "tili" ? (int)SlotMoney(i, p) - 1 : -1;
				if (Slot(i) == "money") m += SlotMoney(i, p);
				return D("rewardId", i + 1, "tili", e);
			};
			long hit = 20000L * p.Island;
			Player bad = bots[1];
			// The first spin pays for the building that the guide then buys (the third, level 1).
			var s = new List<object> { D("d", spin(2)), D("t", "build", "d", D()) };
			s.Add(D("d", spin(6)));
			s.Add(D("d", Merge(spin(1), "fireTarget", Island(bots[0], b)), "userweapon_attack", D("ret", 1, "reward", hit, "siteuid", bots[0].SiteUid)));
			s.Add(D("d", spin(4)));
			s.Add(D("d", Merge(spin(8), "shield", 1)));
			s.Add(D("d", spin(7)));
			s.Add(D("d", spin(2)));
			s.Add(D("d", D("name", bad.Name, "rewardId", 1, "tili", e)));
			s.Add(D("d", spin(9)));
			var d11 = Merge(spin(1), "fireTarget", Merge(Island(bots[2], b), "revenge", D("tongji_reward", D("money", WantedMoney), "list", new[] { Merge(Info(bad, b), "attack", 1) })));
			s.Add(D("d", d11, "userplanet_get", Merge(Island(bad, b), "ret", 0), "userweapon_attack", D("ret", 1, "reward", hit, "siteuid", bad.SiteUid)));
			s.Add(D("d", spin(4)));
			var three = bots.Skip(2).Take(3).ToList();
			var d13 = Merge(spin(3), "stealTarget", three.Select(x => Island(x, b)).ToList());
			var info = three.Select((x, i) => D("name", x.Name, "cur_flag", x.Flag, "cur_pic", x.Head, "fbpic", Pic(x, b), "king", false, "money", (i == 1 ? 50000L : 10000L) * p.Island)).ToList();
			s.Add(D("d", d13, "userweapon_steal", D("ret", 0, "data", D("stealInfo", info, "siteuid", ""))));
			s.Add(D("d", spin(5)));
			s.Add(D("d", D("tili", e + 10)));
			p.GuideMax = m + 2 * hit + 50000L * p.Island + (p.SiteUid != "" ? FbReward : 0);
			return s;
		}
	}
}

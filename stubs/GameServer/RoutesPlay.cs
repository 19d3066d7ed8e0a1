// The game server stand-in (a plain stand-in, not the real server): the wheel, islands, attack and
// steal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void AddPlayRoutes()
		{
			// A spin spends one energy; the prize slot is picked by weight ("must" asks for a type).
			Route("zhuanpan/play", r =>
			{
				Player p = r.P;
				if (p.Tili <= 0) return Fail(-1, "tili", p.Tili);
				p.Tili--;
				int i = Spin(r.Str("must"));
				long v = SlotMoney(i, p);
				var d = D("rewardId", i + 1);
				switch (Slot(i))
				{
					case "money": p.Money += v; break;
					case "tili": p.Tili += (int)v; break;
					case "shield":
						// Shields are full at three: a spin back instead.
						if (p.Shield >= 3)
						{
							d["fullShield"] = 1;
							p.Tili++;
						}
						else p.Shield++;
						break;
					case "fire":
						Player t = Target(p);
						p.FireTarget = t.Uid;
						d["fireTarget"] = FireTarget(p, t, r.Base);
						break;
					case "steal":
						Player k = King(p);
						// Three islands, the cash king's among them, in a random order.
						p.StealTargets = Others(p).OrderBy(x => x == k ? 0 : 1 + Rng.Next()).Take(3).OrderBy(x => Rng.Next()).Select(x => x.Uid).ToArray();
						d["stealTarget"] = p.StealTargets.Select(u => Island(Get(u), r.Base)).ToList();
						break;
				}
				if (p.Pet != null) p.Pet.Tili = Math.Min(PetMax(p.Pet.Id), p.Pet.Tili + 1);
				if (++p.OnlineSpins >= OnlineNeed)
				{
					p.OnlineSpins = 0;
					p.OnlineLeft++;
				}
				d["tili"] = p.Tili;
				d["time"] = NextRegen(p);
				d["money"] = p.Money;
				d["shield"] = p.Shield;
				return Ok("data", d);
			});
			// Energy grows by Recover every RegenSeconds up to MaxTili (applied on every request).
			Route("zhuanpan/exchange", r => Ok("data", D("tili", r.P.Tili, "time", NextRegen(r.P))));
			Route("userplanet/get", r =>
			{
				Player t = Get(r.Int("puid"));
				return t == null ? Fail(-1) : Merge(Island(t, r.Base), "ret", 0);
			});
			Route("userplanet/buy", r =>
			{
				Player p = r.P;
				int k = r.Int("id") - 1, lv = r.Int("index");
				if (k < 0 || k > 4 || lv != p.Levels[k] + 1 || lv > 5 || p.Status[k] == 1) return Fail(-1, "money", p.Money);
				long price = Price(p.Island, k, lv);
				if (p.Money < price) return Fail(-6, "money", p.Money);
				int old = p.Star;
				p.Money -= price;
				p.Levels[k] = lv;
				p.Status[k] = 0;
				return Ok("money", p.Money, "planet", Planet(p), "friendRankInfo", Passed(p, old, r.Base));
			});
			Route("userplanet/repair", r =>
			{
				Player p = r.P;
				int k = r.Int("id") - 1;
				if (k < 0 || k > 4 || p.Status[k] != 1) return Fail(-1, "money", p.Money);
				long price = (long)Math.Ceiling(Price(p.Island, k, p.Levels[k]) * RepairRate);
				if (p.Money < price) return Fail(-5, "money", p.Money);
				p.Money -= price;
				p.Status[k] = 0;
				return Ok("money", p.Money, "planet", Planet(p));
			});
			// A completed island (every building at level 5) opens the next, with energy and coins.
			Route("userplanet/next", r =>
			{
				Player p = r.P;
				if (p.Levels.Any(l => l < 5) || p.Island >= PlanetCount) return Fail(-1);
				p.Island++;
				p.Levels = new int[5];
				p.Status = new int[5];
				int tili = 20;
				long money = 10000L * p.Island;
				p.Tili += tili;
				p.Money += money;
				return Ok("data", Merge(Island(p, r.Base), "planetConfig", PlanetConfig(p), "zhuanpan", Wheel(p, r.Base), "reward", tili, "tili", p.Tili,
					"money", p.Money, "moeny", p.Money, "ismark", false, "next_reward", D("tili", tili, "money", money)));
			});
			// ret 1 is a hit, 0 a defence by a shield or a full pet; the target hears of it on its socket.
			Route("userweapon/attack", r =>
			{
				Player p = r.P, t = Get(r.Int("puid"));
				int k = r.Int("id") - 1;
				if (p.FireTarget == 0 || t == null || t == p) return Fail(-1);
				if (k < 0 || k > 4 || t.Levels[k] == 0 || t.Status[k] == 2) return Fail(-2);
				p.FireTarget = 0;
				var d = Ok("siteuid", t.SiteUid);
				Pet pet = t.Pet;
				int df = 0;
				string result;
				if (t.Shield > 0)
				{
					t.Shield--;
					df = 1;
				}
				else if (pet != null && pet.Tili >= PetMax(pet.Id))
				{
					pet.Tili -= PetMax(pet.Id);
					df = 2;
					d["petId"] = pet.Id;
				}
				if (df > 0) result = "defense";
				else if (t.Status[k] == 0)
				{
					t.Status[k] = 1;
					result = "damage";
				}
				else
				{
					t.Levels[k]--;
					t.Status[k] = 2;
					result = "destroy";
				}
				d["ret"] = df > 0 ? 0 : 1;
				long reward = (df > 0 ? 5000L : 20000L) * p.Island;
				Msg m = AddMsg(t, df > 0 ? 2 : result == "damage" ? 3 : 4, p);
				m.BuildingId = k + 1;
				// A hit on a player with a bounty on them (not set by the attacker) collects it.
				Bounty w = df > 0 ? null : Bounties.FirstOrDefault(x => x.Dst == t.Uid && x.Src != p.Uid);
				if (w != null)
				{
					Bounties.Remove(w);
					Player src = Get(w.Src);
					d["srcname"] = src.Name;
					d["tongjiReward"] = WantedMoney;
					p.Money += WantedMoney;
					m.TName = src.Name;
					AddMsg(src, 1, p);
				}
				p.Money += reward;
				d["reward"] = reward;
				d["money"] = p.Money;
				d["planet"] = Planet(t);
				p.Count("attack_total");
				p.Count("attack_money", reward);
				if (df == 0) p.Count("attack_" + result);
				t.Count("attacked_" + result);
				Push(t, D("msgType", "UserAttack", "result", result, "id", k + 1, "name", p.Name, "dfType", df,
					"petName", df == 2 ? "Pet" + pet.Id : "", "planet", Planet(t)));
				return d;
			});
			// Takes a share of the chosen island owner's coins (more from the cash king).
			Route("userweapon/steal", r =>
			{
				Player p = r.P;
				int i = r.Int("id");
				if (p.StealTargets == null || i < 0 || i > 2) return Fail(-1);
				Player king = King(p);
				List<Player> ts = p.StealTargets.Select(Get).ToList();
				p.StealTargets = null;
				List<long> amounts = ts.Select(x => Math.Max(0, x.Money) * (x == king ? 20 : 10) / 100).ToList();
				Player t = ts[i];
				long a = amounts[i];
				t.Money -= a;
				p.Money += a;
				p.Count("steal_total");
				p.Count(a > 0 ? "steal_succ" : "steal_fail");
				p.Count("steal_money", a);
				t.Count("stealed_total");
				AddMsg(t, 5, p).Money = a;
				Push(t, D("msgType", "UserSteal", "name", p.Name, "stealMoney", a, "curMoney", t.Money));
				Player now = King(p);
				p.King = now == null ? 0 : now.Uid;
				var d = D("stealInfo", ts.Select((x, n) => D("king", x == king, "money", amounts[n], "name", x.Name, "cur_flag", x.Flag, "cur_pic", x.Head, "fbpic", Pic(x, r.Base))).ToList(),
					"siteuid", t.SiteUid, "king", t == king, "isChanged", now != king ? 1 : 0, "money", p.Money);
				if (now != null) d["nextTarget"] = D("name", now.Name, "cur_pic", now.Head, "fbpic", Pic(now, r.Base), "money", now.Money);
				return Ok("data", d);
			});
		}

		// A random other player with a building to hit.
		Player Target(Player p)
		{
			var all = Others(p).ToList();
			var some = all.Where(x => Enumerable.Range(0, 5).Any(k => x.Levels[k] > 0 && x.Status[k] != 2)).ToList();
			var from = some.Count > 0 ? some : all;
			return from[Rng.Next(from.Count)];
		}

		// The attack prize: the random target's island, revenge targets (who hit or robbed p, and
		// bounties set by p or p's friends) and p's friends.
		public Dictionary<string, object> FireTarget(Player p, Player t, string b)
		{
			var d = Island(t, b);
			List<Player> friends = Friends(p);
			var list = p.Msgs.Where(m => m.Type >= 2 && m.Type <= 5).OrderByDescending(m => m.Time).Select(m => m.Uid).Distinct().Take(10).Select(u =>
			{
				var x = Info(Get(u), b);
				x["attack"] = p.Msgs.Count(m => m.Uid == u && m.Type >= 2 && m.Type <= 5);
				return x;
			}).ToList();
			var wanted = Bounties.Where(w => w.Dst != p.Uid && (w.Src == p.Uid || friends.Any(f => f.Uid == w.Src))).Select(w =>
			{
				var x = Info(Get(w.Dst), b);
				x["srcuid"] = w.Src;
				x["srcname"] = Get(w.Src).Name;
				return x;
			}).ToList();
			d["revenge"] = D("tongji_reward", D("money", WantedMoney), "tongji", wanted, "list", list);
			d["friend"] = friends.Select(f => Info(f, b)).ToList();
			return d;
		}
	}
}

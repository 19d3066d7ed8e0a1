// The game server stand-in (a plain stand-in, not the real server): gold mines, pets, the daily
// bonus and the activities (online wheel, invite steps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		public const int MineOpen = 3, MineRate = 10, FeedValue = 10, InteractGap = 600, OnlineNeed = 10;
		public const long PetPrice = 500000;
		static readonly string[] DailyKind = { "money", "money", "petFeedTili", "money", "tongjiling", "money", "money" };
		static readonly string[] OnlinePrize = { "money,5000", "tili,5", "money,10000", "tili,10", "money,20000", "tili,20", "money,50000", "tili,50" };
		static readonly int[] OnlineWeight = { 30, 20, 15, 12, 10, 6, 4, 3 };

		// Daily gold of a mine level; buying the level costs MineRate days of it.
		static long Product(int area, int level) { return 1000L * area * level; }
		static int PetMax(int id) { return 50 + 50 * id; }

		long MineTotal(Player p)
		{
			return Enumerable.Range(1, PlanetCount).Sum(a => Enumerable.Range(1, p.Mines[a]).Sum(l => Product(a, l)));
		}

		// What the purse holds: a day's gold of every finished island's mine at full level.
		long MaxGold(Player p)
		{
			return Enumerable.Range(1, p.Island - 1).Sum(a => Enumerable.Range(1, 5).Sum(l => Product(a, l)));
		}

		// Gold gathered since the last claim, at most a full purse.
		long CurGold(Player p)
		{
			return Math.Min(MaxGold(p), p.MineGold + MineTotal(p) * (Now - p.MineTime) / 86400);
		}

		int Pick(int[] weights)
		{
			int n = Rng.Next(weights.Sum());
			for (int i = 0; i < weights.Length; i++)
			{
				if (n < weights[i]) return i;
				n -= weights[i];
			}
			return 0;
		}

		object PetJson(Pet x)
		{
			return D("id", x.Id, "index", x.Index, "tili", x.Tili, "feedItems", x.Items);
		}

		object Follow(Player p)
		{
			return p.Pet == null ? D() : D("petId", p.Pet.Id, "index", p.Pet.Index, "interactTime", p.PetTime);
		}

		int DailyDone(Player p)
		{
			return p.DailyDay == Day ? p.DailyCount : p.DailyDay == Day - 1 ? p.DailyCount % 7 : 0;
		}

		void AddMoreRoutes()
		{
			Route("usergold/get", r =>
			{
				Player p = r.P;
				if (p.Island < MineOpen) return Fail(-2);
				return Ok("curGold", CurGold(p), "maxGold", MaxGold(p), "total", MineTotal(p), "first", p.MineFirst,
					"island", Enumerable.Range(1, p.Island - 1).Where(a => p.Mines[a] > 0).ToDictionary(a => a.ToString(),
						a => (object)D("level", p.Mines[a], "gold", Enumerable.Range(1, p.Mines[a]).Sum(l => Product(a, l)))));
			});
			// A mine on a finished island goes up one level; the first level of the first is free.
			Route("usergold/levelUp", r =>
			{
				Player p = r.P;
				int a = r.Int("id"), level = r.Int("level");
				if (p.Island < MineOpen || a < 1 || a >= p.Island || level != p.Mines[a] + 1 || level > 5) return Fail(-1);
				long cost = a == 1 && level == 1 ? 0 : Product(a, level) * MineRate;
				if (p.Money < cost) return Fail(-1);
				p.MineGold = CurGold(p);
				p.MineTime = Now;
				p.Money -= cost;
				int old = p.Star;
				p.Mines[a] = level;
				return Ok("money", p.Money, "star", p.Star, "addProduct", Product(a, level), "friendRankInfo", Passed(p, old, r.Base));
			});
			// The first claim (the map's guide) empties the full purse the guide shows.
			Route("usergold/getGold", r =>
			{
				Player p = r.P;
				if (p.Island < MineOpen) return Fail(-2);
				long g = p.MineFirst == 0 ? MaxGold(p) : CurGold(p);
				p.Money += g;
				p.MineGold = 0;
				p.MineTime = Now;
				p.MineFirst = 1;
				return Ok("money", p.Money, "gold", g);
			});
			Route("petSmash/get", r => Ok("interactTime", InteractGap, "intGuideTime", 60, "pets", r.P.Pets.Select(PetJson).ToList(), "follow", Follow(r.P)));
			// type 1 hatches the first pet for free; type 2 buys another for PetPrice coins.
			Route("petSmash/active", r =>
			{
				Player p = r.P;
				bool first = r.Int("type") == 1;
				if (first ? p.Pets.Count > 0 : p.Money < PetPrice) return Fail(-1);
				if (!first) p.Money -= PetPrice;
				int id = p.Pets.Count % 3 + 1;
				var x = new Pet { Id = id, Index = p.Pets.Count(q => q.Id == id) };
				x.Items["petFeedTili"] = 5;
				p.Pets.Add(x);
				p.Follow = p.Pets.Count - 1;
				// A new pet wants petting at once (the guide's next step).
				p.PetTime = Now - InteractGap;
				return Ok("petInfo", PetJson(x), "follow", Follow(p), "money", p.Money);
			});
			Route("petSmash/feed", r =>
			{
				Pet x = r.P.Pets.FirstOrDefault(q => q.Id == r.Int("petId") && q.Index == r.Int("index"));
				int n = r.Int("count"), have;
				if (x == null || n <= 0 || !x.Items.TryGetValue(r.Str("itemId"), out have) || have < n) return Fail(-1);
				x.Items[r.Str("itemId")] = have - n;
				x.Tili = Math.Min(PetMax(x.Id), x.Tili + n * FeedValue);
				return Ok("pet", PetJson(x));
			});
			// Petting works once every InteractGap seconds.
			Route("petSmash/interact", r =>
			{
				Pet x = r.P.Pet;
				if (x == null || Now - r.P.PetTime < InteractGap) return Fail(-1);
				r.P.PetTime = Now;
				x.Tili = Math.Min(PetMax(x.Id), x.Tili + 5);
				return Ok("pet", PetJson(x), "follow", Follow(r.P));
			});
			// Seven days of rewards, one a day; a missed day starts over.
			Route("dailybonus/get", r => Ok("data", D("count", DailyDone(r.P), "isReward", r.P.DailyDay == Day ? 1 : 0,
				"rewardList", Enumerable.Range(0, 7).Select(i => D(DailyKind[i], D("num", DailyNum(i, r.P), "img", DailyKind[i]))).ToList())));
			Route("dailybonus/reward", r =>
			{
				Player p = r.P;
				if (p.DailyDay == Day) return Fail(-1);
				int i = DailyDone(p);
				long n = DailyNum(i, p);
				if (DailyKind[i] == "money") p.Money += n;
				else if (DailyKind[i] == "tongjiling") p.Tongjiling += (int)n;
				else if (p.Pet != null) p.Pet.Items["petFeedTili"] = p.Pet.Items.GetValueOrDefault("petFeedTili") + (int)n;
				p.DailyCount = i + 1;
				p.DailyDay = Day;
				var d = Totals(p);
				if (p.Pet != null) d["petFeedTili"] = p.Pet.Items.GetValueOrDefault("petFeedTili");
				return d;
			});
			Route("action/detail", r =>
			{
				Player p = r.P;
				if (r.Str("id") == "olTime")
					return Ok("data", D("rewardArr", Enumerable.Range(1, OnlinePrize.Length).ToDictionary(i => i.ToString(), i => (object)OnlinePrize[i - 1]),
						"pic", Enumerable.Range(1, OnlinePrize.Length).ToDictionary(i => i.ToString(), i => (object)OnlinePrize[i - 1].Split(',')[0]),
						"userData", D("leftCount", p.OnlineLeft, "needTili", OnlineNeed - p.OnlineSpins)));
				if (r.Str("id") == "invite")
					return Ok("data", Enumerable.Range(0, 10).Select(i =>
					{
						Player q = i < p.Invitees.Count ? Get(p.Invitees[i]) : null;
						return D("reward", InviteReward(i), "info", q == null ? D() : D("uid", q.Uid.ToString(), "name", q.Name, "fbpic", Pic(q, r.Base), "status", p.InviteSteps.Contains(i + 1) ? 2 : 1));
					}).ToList());
				return Fail(-1);
			});
			// olTime: one online spin, earned by OnlineNeed wheel spins. invite: step n's reward once its
			// invited friend has joined.
			Route("action/reward", r =>
			{
				Player p = r.P;
				if (r.Str("id") == "olTime")
				{
					if (p.OnlineLeft <= 0) return Fail(-1);
					p.OnlineLeft--;
					int k = Pick(OnlineWeight);
					string[] f = OnlinePrize[k].Split(',');
					if (f[0] == "money") p.Money += int.Parse(f[1]);
					else p.Tili += int.Parse(f[1]);
					return Ok("rewardIndex", k + 1, "money", p.Money, "tili", p.Tili);
				}
				int s = r.Int("step");
				if (r.Str("id") != "invite" || s < 1 || s > Math.Min(10, p.Invitees.Count) || !p.InviteSteps.Add(s)) return Fail(-1);
				p.Money += 10000L * s;
				p.Tili += 10;
				return Totals(p);
			});
		}

		long DailyNum(int i, Player p)
		{
			return DailyKind[i] == "money" ? 5000L * (i + 1) * p.Island : DailyKind[i] == "tongjiling" ? 1 : 5;
		}

		static Dictionary<string, object> InviteReward(int i)
		{
			return D("money", 10000L * (i + 1), "tili", 10);
		}
	}
}

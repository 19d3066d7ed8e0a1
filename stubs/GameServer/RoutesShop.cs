// The game server stand-in (a plain stand-in, not the real server): the shop lists and orders. An
// order is paid only by MarkPaid (a test's call); goods are delivered only for a paid order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// Category, pid, buy type (1 coins, 2 energy, 3 wanted tokens, 4 first pay, 5 pet food), price,
		// amount, energy of a first pay, bonus in the shop (dis) and in the quick payment (quickDis).
		static readonly object[][] Goods = {
			new object[] { "money", "money1", 1, "$0.99", 50000L, 0, 1.0, 1.0 },
			new object[] { "money", "money2", 1, "$4.99", 300000L, 0, 1.2, 1.5 },
			new object[] { "money", "money3", 1, "$9.99", 700000L, 0, 1.5, 1.0 },
			new object[] { "tili", "tili1", 2, "$0.99", 30L, 0, 1.0, 1.5 },
			new object[] { "tili", "tili2", 2, "$4.99", 200L, 0, 1.2, 1.0 },
			new object[] { "other", "firstpay", 4, "$0.99", 100000L, 50, 1.0, 1.0 },
			new object[] { "item", "wanted1", 3, "$0.99", 1L, 0, 1.0, 1.0 },
			new object[] { "item", "feed1", 5, "$0.99", 10L, 0, 1.0, 1.0 },
		};

		Dictionary<string, object> Catalogue()
		{
			return Goods.GroupBy(g => (string)g[0]).ToDictionary(x => x.Key, x => (object)x.Select(g =>
			{
				int t = (int)g[2];
				var d = D("pid", g[1], "buyType", t, "price", g[3], "image", g[1], "dis", g[6], "quickDis", g[7], "buyNum", g[4]);
				if (t == 4) Merge(d, "buyMoney", g[4], "buyTili", g[5]);
				if (t == 3 || t == 5) d["buyItem"] = D(t == 3 ? "tongjiling" : "petFeedTili", g[4]);
				return d;
			}).ToList());
		}

		// The bonus counts as the client counts it: the shop's in the shop, the quick payment's (else
		// the shop's) in a quick payment, none from elsewhere (the first-pay offer).
		void Deliver(Player p, string pid, string src)
		{
			object[] g = Goods.First(x => (string)x[1] == pid);
			double dis = src == "store" ? (double)g[6] : src == "quick" ? ((double)g[7] > 1 ? (double)g[7] : (double)g[6]) : 1;
			long n = (long)Math.Round((long)g[4] * dis);
			switch ((int)g[2])
			{
				case 1: p.Money += n; break;
				case 2: p.Tili += (int)n; break;
				case 3: p.Tongjiling += (int)n; break;
				case 4:
					p.Money += (long)g[4];
					p.Tili += (int)g[5];
					break;
				case 5:
					if (p.Pet != null) p.Pet.Items["petFeedTili"] = p.Pet.Items.GetValueOrDefault("petFeedTili") + (int)n;
					break;
			}
			p.Payer = true;
		}

		void AddShopRoutes()
		{
			Route("paycenter/get", r => Ok("list", new[] { D("type", "android") }));
			foreach (string path in new[] { "androidPay/list", "oneStore/list", "bluePay/list" })
			{
				Route(path, r => Ok("list", Merge(Catalogue(), "currency", "USD", "smsId", 1)));
			}
			foreach (string path in new[] { "ixneLix/order", "androidPay/order", "iosPay/order", "bluePay/order" })
			{
				Route(path, r =>
				{
					if (!Goods.Any(g => (string)g[1] == r.Str("pid"))) return Fail(-1);
					var o = new Order { Id = NewId(), Uid = r.P.Uid, Pid = r.Str("pid"), Type = r.Path, Src = r.Str("src") };
					Orders[o.Id] = o;
					return Ok("orderId", o.Id);
				});
			}
			// 2 paid and delivered, 1 known but not paid, 3 unknown.
			Route("paycenter/query", r =>
			{
				Order o;
				return Fail(Orders.TryGetValue(r.Str("orderId"), out o) && o.Uid == r.P.Uid ? (o.Paid ? 2 : 1) : 3);
			});
			// A store receipt counts only when it names a paid order of the player.
			foreach (string path in new[] { "androidPay/delivery", "iosPay/delivery" })
			{
				Route(path, r =>
				{
					Order o = Orders.Values.FirstOrDefault(x => x.Uid == r.P.Uid && x.Paid && r.Str("receipt").Contains(x.Id));
					if (o == null) return Fail(-1);
					int ret = o.Receipted ? 1 : 0;
					o.Receipted = true;
					return Fail(ret);
				});
			}
			Route("tencentPay/list", r => Ok("list", Catalogue(), "balance", r.P.Diamond));
			// Paid with diamonds (Player.Diamond), ten for each unit of the price; nothing here adds diamonds.
			Route("tencentPay/buy", r =>
			{
				object[] g = Goods.FirstOrDefault(x => (string)x[1] == r.Str("pid"));
				if (g == null) return Fail(-1);
				int cost = (int)Math.Ceiling(decimal.Parse(((string)g[3]).TrimStart('$'), System.Globalization.CultureInfo.InvariantCulture) * 10);
				if (r.P.Diamond < cost) return Fail(-1, "balance", r.P.Diamond);
				r.P.Diamond -= cost;
				Deliver(r.P, (string)g[1], r.Str("src"));
				return Ok("balance", r.P.Diamond);
			});
		}
	}
}

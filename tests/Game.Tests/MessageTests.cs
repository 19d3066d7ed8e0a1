/*
 * Drives the message centre and the socket's pushes end to end against the in-process GameServer:
 * each test seeds messages or player state on the server, signs in, then reads the centre's rows,
 * popups and Global data. Rows turns every UIMessageItem into one string so a whole list is
 * compared at once. Outside the setup callbacks, server state is read and changed inside lock
 * (Server), and each test returns at once when Fresh() is true.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 11: the message centre and the server's pushes on the web socket.</summary>
	public class MessageTests : SocialWorld
	{
		static string[] Rows()
		{
			// Items are ordered by their GameObject name parsed as an int, so each row must be
			// named with its index; the markers show whether the wanted background and the claim
			// button are active, e.g. "Ann: Someone damaged your tower. [wanted]".
			return All<UIMessageItem>().OrderBy(r => int.Parse(r.name)).Select(r => r.Name.text + ": " + r.Msg.text + (r.WantedBg.activeSelf ? " [wanted]" : "") + (r.RbgBtn.activeSelf ? " [claim]" : "")).ToArray();
		}

		[Fact]
		public void TheCentreListsAttacksStealsAndGiftsAndAGiftIsClaimedOnce()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			GameServer.Player p = StartFacebook(q =>
			{
				Server.AddMsg(q, 2, bots[2]);
				Server.AddMsg(q, 3, bots[0]).BuildingId = 2;
				Server.AddMsg(q, 5, bots[1]).Money = 1234;
			});
			// New messages open the centre after sign-in.
			Assert.True(Run(() => All<UIMessageItem>().Length == 3));
			// The rows come back in the reverse of the AddMsg calls: Bob's type-5 steal of 1234,
			// shown as "1,234", then Ann's type 3 on building 2, then Cid's type 2.
			Assert.Equal(new[] { "Bob: Someone stole 1,234 coins from you. [wanted]", "Ann: Someone damaged your tower. [wanted]", "Cid: Someone tried to attack you. [wanted]" }, Rows());
			Assert.Equal("1 min ago", All<UIMessageItem>()[0].Time.text);
			AndroidBtnBack.OnClick();

			lock (Server)
			{
				// A type-102 gift with no sender, added while signed in, so it shows only once the
				// centre is fetched again.
				GameServer.Msg gift = Server.AddMsg(p, 102, null);
				gift.Reward = 5000;
				gift.Tili = 3;
			}
			Menu("News");
			Assert.True(Run(() => All<UIMessageItem>().Length == 4));
			Assert.Equal("Spin bomb: You got 5000 coins. [claim]", Rows()[0]);
			long money = Global.userData.money;
			int energy = Global.wheelData.energy;
			EngineHost.Click(All<UIMessageItem>().Single(r => r.RbgBtn.activeSelf).RbgBtn);
			// Both counters rise by exactly the gift's Reward and Tili, 5000 and 3.
			Assert.True(Run(() => Global.userData.money == money + 5000 && Global.wheelData.energy == energy + 3));
			lock (Server) Assert.True(p.Money == money + 5000 && p.Msgs.All(m => m.Type != 102));

			Menu("News");
			// The third msgcenter/get (sign-in, the first News, this one) brings back only the
			// three attack messages.
			Assert.True(Run(() => Sent("msgcenter/get").Length == 3 && All<UIMessageItem>().Length == 3));
			Assert.DoesNotContain(Rows(), r => r.EndsWith("[claim]"));
			// A single msgcenter/reward over the whole test: the claimed gift is not offered again
			// by the refreshed list.
			Assert.Equal(1, Sent("msgcenter/reward").Length);
		}

		[Fact]
		public void TheRedPointGoesOutOnceTheGiftIsGone()
		{
			if (Fresh()) return;
			GameServer.Player p = StartFacebook();
			lock (Server) Server.AddMsg(p, 102, null).Reward = 5000;
			Menu("News");
			Assert.True(Run(() => All<UIMessageItem>().Length == 1));
			AndroidBtnBack.OnClick();
			Assert.True(UIMessage.needShowPoint);
			// The gift is gone (claimed on another device): the centre opens empty and, closed, the
			// point is out.
			lock (Server) p.Msgs.Clear();
			// Counting first makes the wait below need a new fetch, not the one already sent.
			int asked = Sent("msgcenter/get").Length;
			Menu("News");
			GameObject empty = Find<UIMessage>().transform.Find("Container/Body/Content/Empty").gameObject;
			Assert.True(Run(() => Sent("msgcenter/get").Length > asked && empty.activeInHierarchy));
			AndroidBtnBack.OnClick();
			Assert.False(UIMessage.needShowPoint);
		}

		[Fact]
		public void AnAttackersMessageTakesABountyInRevenge()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			GameServer.Player p = StartFacebook(q =>
			{
				Server.AddMsg(q, 2, bots[1]);
				Server.AddMsg(q, 4, bots[0]).BuildingId = 1;
				q.Tongjiling = 2;
			});
			Assert.True(Run(() => All<UIMessageItem>().Length == 2));
			UIMessageItem row = All<UIMessageItem>().Single(r => r.Name.text == "Ann");
			Assert.Equal("Someone destroyed your house.", row.Msg.text);
			EngineHost.Click(row.WantedImage.gameObject);
			EngineHost.Click(BountyOffer().popup.transform.Find("Use").gameObject);
			// The centre has closed by the time the use popup shows.
			Assert.True(Run(() => Global.userData.wantedCount == 1));
			// The token count drops from 2 to 1, and the only bounty is on Ann, bots[0].
			lock (Server) Assert.True(p.Tongjiling == 1 && Server.Bounties.Single().Dst == bots[0].Uid);

			// Opened again, the centre offers a bounty only on the attacker who has none.
			BountyShare();
			AndroidBtnBack.OnClick();
			Menu("News");
			Assert.True(Run(() => Sent("msgcenter/get").Length == 2 && All<UIMessageItem>().Length == 2));
			// Ann has lost her [wanted] marker now that she carries a bounty; Bob keeps his.
			Assert.Equal(new[] { "Ann: Someone destroyed your house.", "Bob: Someone tried to attack you. [wanted]" }, Rows());
		}

		[Fact]
		public void TheSocketSignsInBeatsAndPushesAttacksAndSteals()
		{
			if (Fresh()) return;
			GameServer.Player p = StartFacebook(q => q.Levels[1] = 2);
			Assert.True(Run(() => Sent("socket/hb").Length >= 1));
			lock (Server) Assert.Equal(p.Mtkey, Server.Requests.Single(r => r.Path == "socket/login").Form["mtkey"]);

			// A neighbour attacks through the server, which pushes it to the player.
			GameServer.Player bot = Bots[0];
			lock (Server)
			{
				// The bot's key matches the _mtkey posted below, so the request carries the bot's
				// own key.
				bot.Mtkey = "bot";
				bot.FireTarget = p.Uid;
			}
			Post("userweapon/attack", "_uid", bot.Uid.ToString(), "_mtkey", "bot", "puid", p.Uid.ToString(), "id", "2");
			Assert.True(Run(() => Find<UIInform>() != null && Find<UIInform>().content.text == "Ann attacked your tower!"));
			Assert.Equal(1, Global.islandData.buildingsStatus[1]);
			Assert.True(UIMessage.needShowPoint);

			// Then a theft: the coins drop to the server's count and the tip says so.
			Assert.True(Run(() => !Find<UIInform>().transform.GetChild(0).GetComponent<Popup>().visible));
			lock (Server) bot.StealTargets = new[] { p.Uid, p.Uid, p.Uid };
			Post("userweapon/steal", "_uid", bot.Uid.ToString(), "_mtkey", "bot", "id", "0");
			Assert.True(Run(() => Find<UIInform>().content.text == "Ann stole 1,000 coins from you!"));
			lock (Server) Assert.Equal(p.Money, Global.userData.money);
		}
	}
}

/*
 * Covers the leaderboard, the bad-guys list and the bounty flows against the in-process
 * GameServer: tests seed players, messages, tokens (Tongjiling) and bounties, sign in, click
 * through LeaderboardPanel, UIBadman and AttackTargetPanel, then check both the UI and the
 * requests the client sent. Sent(path) and Form(path) read the recorded requests, so their counts
 * show how often the client went to the server. Setup callbacks change server state directly;
 * later changes happen inside lock (Server).
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 10: the leaderboard's world and friends tabs, the bad guys and their bounties.</summary>
	public class RankTests : SocialWorld
	{
		/// <summary>
		/// Rank, nick and value texts of each LeaderboardListItem under the list, in hierarchy
		/// order, e.g. "1 Cid 65".
		/// </summary>
		static string[] Rows(VirtualList list)
		{
			return list.GetComponentsInChildren<LeaderboardListItem>().Select(r => r.rank.text + " " + r.nick.text + " " + r.vlaue.text).ToArray();
		}

		[Fact]
		public void TheLeaderboardRanksTheWorldAndTheFriends()
		{
			if (Fresh()) return;
			// The value column equals the sum of Levels for both players set here: Guy 5+5+5+5+0 =
			// 20, the tester 1+1+1 = 3, last of seven.
			lock (Server) Server.NewPlayer("guest:other", "Guy").Levels = new[] { 5, 5, 5, 5, 0 };
			StartFacebook(q => q.Levels = new[] { 1, 1, 1, 0, 0 });
			Menu("Leaderboards");
			LeaderboardPanel ui = Find<LeaderboardPanel>();
			Assert.True(Run(() => Rows(ui.lists[0]).Length == 7));
			Assert.Equal(new[] { "1 Cid 65", "2 Bob 40", "3 Eve 40", "4 Guy 20", "5 Ann 15", "6 Dee 15", "7 Tester 3" }, Rows(ui.lists[0]));
			Assert.Equal("7", ui.transform.Find("Self/Rank").GetComponent<Text>().text);

			// A row's button visits that player's island; the panel stays up without its list.
			int cid = Bots.Single(b => b.Name == "Cid").Uid;
			EngineHost.Click(ui.lists[0].GetComponentsInChildren<LeaderboardListItem>()[0].transform.Find("Check").gameObject);
			// The null-conditional keeps the wait going while the island's data is not yet set.
			Assert.True(Run(() => Global.camera.status == CameraStatus.FriendIsland && Find<FriendIsland>().GetComponent<Island>().data?.uid == cid));
			Assert.Equal(cid.ToString(), Form("userplanet/get")["puid"]);

			// Friends: the other Facebook players, then the invite row.
			EngineHost.Click(ui.tabGroup.buttons[1].gameObject);
			// Guy, a guest, is left out, so the friends tab has six rows plus the invite row.
			Assert.True(Run(() => Rows(ui.lists[1]).Length == 6 && ui.inviteItem.gameObject.activeInHierarchy));
			Assert.Equal(new[] { "1 Cid 65", "2 Bob 40", "3 Eve 40", "4 Ann 15", "5 Dee 15", "6 Tester 3" }, Rows(ui.lists[1]));
			Assert.False(ui.scrollRects[0].gameObject.activeSelf);
			// Both tabs were filled from a single rank/get.
			Assert.Equal(1, Sent("rank/get").Length);
			EngineHost.Click(ui.inviteItem.inviteButton.gameObject);
			Assert.True(Run(() => Find<UIFriends>()._noFriendsInvite.activeInHierarchy));
		}

		[Fact]
		public void AGuestsFriendsTabAsksToConnect()
		{
			if (Fresh()) return;
			StartPlaying(quiet: true);
			Menu("Leaderboards");
			LeaderboardPanel ui = Find<LeaderboardPanel>();
			EngineHost.Click(ui.tabGroup.buttons[1].gameObject);
			Assert.True(Run(() => ui.connectFBPanel.activeInHierarchy));
			// The guest sees the connect panel in place of the friends list.
			Assert.False(ui.scrollRects[1].gameObject.activeSelf);
		}

		[Fact]
		public void BadGuysAreListedAndATokenPutsABountyOnOne()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			GameServer.Player p = StartFacebook(q =>
			{
				// Ann (bots[0]) attacks twice and Bob once, which shows as the counts 2 and 1; the
				// single token shows as wantedCount "1".
				Server.AddMsg(q, 3, bots[0]).BuildingId = 2;
				Server.AddMsg(q, 4, bots[0]).BuildingId = 2;
				Server.AddMsg(q, 5, bots[1]).Money = 1234;
				q.Tongjiling = 1;
			});
			// The messages open the centre after sign-in; the back key closes it.
			Popup centre = null;
			// The centre's Popup is kept so the next wait can check that it went inactive.
			Assert.True(Run(() => (centre = Find<UIMessage>()?.GetComponentInChildren<Popup>()) != null && centre.visible && Find<UIMessageItem>() != null));
			AndroidBtnBack.OnClick();
			Assert.True(Run(() => !centre.gameObject.activeInHierarchy));
			Menu("BadGuys");
			UIBadman ui = Find<UIBadman>();
			Assert.True(Run(() => ui.lists[0].GetComponentsInChildren<BadmanListItem>().Length == 2));
			Assert.Equal(new[] { "Ann 2 Put a bounty", "Bob 1 Put a bounty" }, ui.lists[0].GetComponentsInChildren<BadmanListItem>().Select(r => r.nick.text + " " + r.attack.text + " " + r.text.text));
			Assert.Equal("1", ui.wantedCount.text);

			// The token is used on Ann, then the player is asked to share the bounty.
			EngineHost.Click(ui.lists[0].GetComponentsInChildren<BadmanListItem>()[0].btn);
			UIWantedUse offer = BountyOffer();
			Assert.Equal("Put a bounty on Ann?", offer.text.text);
			EngineHost.Click(offer.popup.transform.Find("Use").gameObject);
			UIWantedShare share = BountyShare();
			Assert.Equal("Ask friends to attack Ann?", share.text.text);
			// Using the token empties it on both sides: the client's wantedCount and the server's
			// Tongjiling fall to 0.
			Assert.Equal(0, Global.userData.wantedCount);
			lock (Server)
			{
				Assert.Equal(0, p.Tongjiling);
				Assert.Contains(Server.Bounties, w => w.Src == p.Uid && w.Dst == bots[0].Uid);
				// The target gets a type-7 message from the player, and the friend Bob gets a
				// type-9 one naming Ann.
				Assert.Contains(bots[0].Msgs, m => m.Type == 7 && m.Uid == p.Uid);
				Assert.Contains(bots[1].Msgs, m => m.Type == 9 && m.TName == "Ann");
			}
			EngineHost.Click(share.popup.transform.Find("Share").gameObject);
			Assert.True(Run(() => !share.popup.visible));
			// Sharing ran with GameLoading.activeTimes still at 0.
			Assert.Equal(0, GameLoading.activeTimes);

			Menu("BadGuys");
			Assert.True(Run(() => ui.lists[0].GetComponentsInChildren<BadmanListItem>().Any(r => r.text.text == "Bounty set")));
			// Reopening fetched tongji/list again and now shows Ann's bounty.
			Assert.Equal(2, Sent("tongji/list").Length);
		}

		[Fact]
		public void WithoutATokenOneIsBoughtAndUsedAtOnceOnlyWhenPaid()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			GameServer.Player p = StartFacebook(q => Server.AddMsg(q, 3, bots[0]).BuildingId = 2);
			Menu("BadGuys");
			Assert.True(Run(() => Find<BadmanListItem>() != null));
			EngineHost.Click(Find<BadmanListItem>().btn);
			Assert.True(Run(() => Find<UIWantedBuy>() != null && Find<UIWantedBuy>().popup.visible && Find<UIWantedBuy>().buyButton.interactable));
			Assert.Equal("$0.99", Find<UIWantedBuy>().priceText.text);

			// Billing answers unpaid: no token, no bounty.
			EngineHost.Click(Find<UIWantedBuy>().buyButton.gameObject);
			Assert.True(Run(() => Sent("ixneLix/order").Length == 1));
			// A condition that never holds lets the game run its whole limit, giving the unpaid
			// order time to do anything it would.
			Run(() => false, 60);
			Assert.Equal(0, Sent("tongji/use").Length);
			Assert.Equal(0, Global.userData.wantedCount);

			// Paid (the test's own doing): the token arrives and is spent on Ann at once.
			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			EngineHost.Click(Find<UIWantedBuy>().buyButton.gameObject);
			Assert.True(Run(() => { lock (Server) return Server.Orders.Count == 2; }));
			// Marking the second order paid on the server delivers the token, which is then used
			// on Ann without another click.
			lock (Server) Assert.True(Server.MarkPaid(Server.Orders.Values.Last().Id));
			BountyShare();
			Assert.Equal(bots[0].Uid.ToString(), Form("tongji/use")["puid"]);
			lock (Server) Assert.True(p.Tongjiling == 0 && Server.Bounties.Single().Dst == bots[0].Uid);
		}

		[Fact]
		public void ABountyTargetIsCheckedBeforeItIsAttacked()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			StartFacebook(q =>
			{
				// An attack to make, and the bounties Bob (a friend) put on Cid and Dee.
				q.FireTarget = bots[4].Uid;
				Server.Bounties.Add(new GameServer.Bounty { Src = bots[1].Uid, Dst = bots[2].Uid });
				Server.Bounties.Add(new GameServer.Bounty { Src = bots[1].Uid, Dst = bots[3].Uid });
			});
			AttackTargetPanel panel = null;
			Assert.True(Run(() => (panel = Find<AttackTargetPanel>()) != null && panel.popup.visible && Global.camera.status == CameraStatus.Attack));
			EngineHost.Click(panel.tabGroup.buttons[0].gameObject);
			// Bounty rows carry data.type 3, one for each of Bob's two bounties.
			Assert.True(Run(() => All<AttackTargetListItem>().Count(r => r.data.type == 3) == 2));
			Assert.Equal("Wanted by Bob", All<AttackTargetListItem>().Single(r => r.nick.text == "Cid").news.text);

			// Dee's bounty was collected meanwhile: the player is told and the row goes.
			lock (Server) Server.Bounties.RemoveAll(w => w.Dst == bots[3].Uid);
			EngineHost.Click(All<AttackTargetListItem>().Single(r => r.nick.text == "Dee").buttons[3].gameObject);
			// The check stops the attack at UIWantedError instead of visiting Dee.
			Assert.True(Run(() => Find<UIWantedError>() != null && Find<UIWantedError>().GetComponentInChildren<Text>().text == "Dee already has a bounty."));
			Assert.Equal(bots[3].Uid.ToString(), Form("tongji/get")["dstuid"]);

			// Cid's still stands: the attack turns to Cid.
			EngineHost.Click(panel.tabGroup.buttons[0].gameObject);
			Assert.True(Run(() => All<AttackTargetListItem>().Any(r => r.nick.text == "Cid") && !All<AttackTargetListItem>().Any(r => r.nick.text == "Dee")));
			EngineHost.Click(All<AttackTargetListItem>().Single(r => r.nick.text == "Cid").buttons[3].gameObject);
			// Cid's check passes, so the second tongji/get is followed by the first
			// userplanet/get, to Cid's island.
			Assert.True(Run(() => Sent("tongji/get").Length == 2 && Sent("userplanet/get").Length == 1));
			Assert.Equal(bots[1].Uid.ToString(), Form("tongji/get")["srcuid"]);
			Assert.Equal(bots[2].Uid.ToString(), Form("userplanet/get")["puid"]);
		}

		[Fact]
		public void WithoutFriendsTheAttackListsTheTopBadGuys()
		{
			if (Fresh()) return;
			// A build without friends: the attack's third tab lists who attacked most.
			Config.friendEnabled = false;
			GameServer.Player[] bots = Bots;
			StartFacebook(q =>
			{
				q.FireTarget = bots[4].Uid;
				// Bob's attack is on Dee, not the player, yet he is listed as "Bob 1": the tab
				// counts attacks across players, and Cid's two on the player give "Cid 2".
				Server.AddMsg(bots[3], 3, bots[1]).BuildingId = 1;
				Server.AddMsg(q, 3, bots[2]).BuildingId = 1;
				Server.AddMsg(q, 4, bots[2]).BuildingId = 1;
			});
			AttackTargetPanel panel = null;
			Assert.True(Run(() => (panel = Find<AttackTargetPanel>()) != null && panel.popup.visible && Global.camera.status == CameraStatus.Attack));
			Assert.False(panel.tabGroup.buttons[1].gameObject.activeSelf);
			// The player leaves the tab while its list loads, then comes back to it.
			EngineHost.Click(panel.tabGroup.buttons[2].gameObject);
			// Leaving the tab mid-request and coming back must still end with the request done, a
			// filled list and needRefresh false.
			Assert.True(Run(() => BadGuysModel.Instance.requesting));
			EngineHost.Click(panel.tabGroup.buttons[0].gameObject);
			Assert.True(Run(() => !BadGuysModel.Instance.requesting && panel.popup.visible && All<AttackTargetListItem>().Length > 0));
			EngineHost.Click(panel.tabGroup.buttons[2].gameObject);
			Assert.True(Run(() => All<AttackTargetListItem>().Length == 2 && All<AttackTargetListItem>().Any(r => r.nick.text == "Bob")));
			Assert.Equal(new[] { "Cid 2", "Bob 1" }, All<AttackTargetListItem>().OrderBy(r => int.Parse(r.name)).Select(r => r.nick.text + " " + r.count.text));
			Assert.False(BadGuysModel.Instance.needRefresh);
		}
	}
}

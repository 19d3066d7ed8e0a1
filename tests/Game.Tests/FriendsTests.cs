using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>A player signed in with the Facebook stand-in; the server's other Facebook players
	/// (its five computer-made players among them) are friends.</summary>
	public abstract class SocialWorld : World
	{
		protected GameServer.Player[] Bots { get { lock (Server) return Server.Players.Values.Where(x => x.Bot).OrderBy(x => x.Uid).ToArray(); } }

		/// <summary>A Facebook player past the guide, with no waiting messages, set up then started.</summary>
		protected GameServer.Player StartFacebook(Action<GameServer.Player> setup = null)
		{
			return StartPlaying(setup, true, true);
		}

		protected Dictionary<string, string> Form(string path)
		{
			lock (Server) return Server.Requests.Last(r => r.Path == path).Form;
		}

		protected static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

		protected static bool Tipped(string key)
		{
			return All<TopTip>().Any(t => t.GetComponentInChildren<Text>().text == Language.GetText(key));
		}

		/// <summary>The bounty's use popup, once it shows (after the window it came from has hidden).</summary>
		protected UIWantedUse BountyOffer()
		{
			Assert.True(Run(() => Find<UIWantedUse>() != null && Find<UIWantedUse>().popup.visible && Find<UIWantedUse>().popup.gameObject.activeInHierarchy), "no bounty offer");
			return Find<UIWantedUse>();
		}

		/// <summary>The bounty's share popup, once it shows after a bounty is set.</summary>
		protected UIWantedShare BountyShare()
		{
			Assert.True(Run(() => Find<UIWantedShare>() != null && Find<UIWantedShare>().popup.visible), "no bounty share");
			return Find<UIWantedShare>();
		}

		/// <summary>A request to the server as another player's game would make it.</summary>
		protected void Post(string path, params string[] form)
		{
			var fields = new Dictionary<string, string>();
			for (int i = 0; i + 1 < form.Length; i += 2) fields[form[i]] = form[i + 1];
			using (var http = new HttpClient()) http.PostAsync(Server.BaseUrl + path, new FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
		}

		/// <summary>Another Facebook user starts the game for the first time.</summary>
		protected void Join(string fbId, string name)
		{
			string sig = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(fbId + "|" + name + "||" + GameServer.Server.UserDataKey))).ToLower();
			Post("game/login", "loginType", "1", "siteuid", fbId, "name", name, "gender", "", "sig", sig);
		}
	}

	/// <summary>Job 9: free spins between friends, the connect prompt and reward, invites.</summary>
	public class FriendsTests : SocialWorld
	{
		static UIFreeSpinsItem Row(string name) { return All<UIFreeSpinsItem>().Single(r => r.Name.text == name); }

		[Fact]
		public void FriendsSendAndCollectFreeSpins()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			GameServer.Player p = StartFacebook(q => { q.Tili = 10; q.SpinFrom.Add(bots[0].Uid); q.SpinFrom.Add(bots[1].Uid); });
			Assert.True(Run(() => UIFreeSpins.getNum == 3));
			Menu("FreeSpins");
			Assert.True(Run(() => All<UIFreeSpinsItem>().Length == 5 && Find<UIFreeSpinsBoom>() != null));
			UIFreeSpins ui = Find<UIFreeSpins>();
			Assert.True(Row("Ann").Get.gameObject.activeSelf && Row("Bob").Get.gameObject.activeSelf && Row("Cid").Send.gameObject.activeSelf);

			// Collect all: the two friends' spins and the daily bomb.
			EngineHost.Click(ui.getAll.gameObject);
			Assert.True(Run(() => Global.wheelData.energy == 13));
			Assert.Equal("10001,10002,0", Form("userfriend/get")["puid"]);
			Assert.Equal("13", ui.tili.text);
			Assert.True(Row("Ann").Send.gameObject.activeSelf && !Row("Ann").Get.gameObject.activeSelf);
			Assert.True(Find<UIFreeSpinsBoom>().Hook.activeSelf);
			lock (Server) Assert.True(p.Tili == 13 && p.SpinFrom.Count == 0);

			// Send all: one app request to the five friends, then the server is told.
			EngineHost.Click(ui.sendAll.gameObject);
			Assert.True(Run(() => All<UIFreeSpinsItem>().All(r => r.Hook.activeSelf)));
			Assert.Equal("10001,10002,10003,10004,10005", Form("userfriend/send")["puid"]);
			lock (Server) Assert.All(bots, b => Assert.Contains(p.Uid, b.SpinFrom));
			// Closed, the badge counts nothing left to collect, the daily bomb included.
			AndroidBtnBack.OnClick();
			Assert.True(Run(() => !ui.getAll.gameObject.activeSelf));
			Assert.Equal(0, UIFreeSpins.getNum);
		}

		[Fact]
		public void CollectingStopsAtTheDailyMostAndFullEnergyAndSpinsGoOnceADay()
		{
			if (Fresh()) return;
			GameServer.Player[] bots = Bots;
			StartFacebook(q =>
			{
				q.Tili = 49;
				q.GotDay = q.FreeDay = Server.Day;
				q.GotCount = GameServer.Server.SpinMax - 1;
				q.SpinFrom.Add(bots[0].Uid);
				q.SpinFrom.Add(bots[1].Uid);
			});
			Menu("FreeSpins");
			Assert.True(Run(() => All<UIFreeSpinsItem>().Length == 5));
			UIFreeSpins ui = Find<UIFreeSpins>();
			// One more is all today allows: the server takes one, the panel says it is the most.
			EngineHost.Click(ui.getAll.gameObject);
			Assert.True(Run(() => Global.wheelData.energy == 50 && Tipped("UI.FreeSpins.Max")));
			Assert.True(Row("Bob").Get.gameObject.activeSelf);
			// At full energy a collect is not even asked for.
			EngineHost.Click(Row("Bob").Get.gameObject);
			Run(() => false, 30);
			Assert.Equal(1, Sent("userfriend/get").Length);

			EngineHost.Click(ui.sendAll.gameObject);
			Assert.True(Run(() => Sent("userfriend/send").Length == 1 && All<UIFreeSpinsItem>().All(r => !r.Send.gameObject.activeSelf)));
			EngineHost.Click(ui.sendAll.gameObject);
			Assert.True(Run(() => Tipped("UI.FreeSpins.CanNotSend")));
			Assert.Equal(1, Sent("userfriend/send").Length);
		}

		[Fact]
		public void AGuestIsOfferedFacebookAndConnectingEarnsTheReward()
		{
			if (Fresh()) return;
			GameServer.Player p = StartPlaying();
			Menu("FreeSpins");
			UIFriends friends = Find<UIFriends>();
			Assert.True(Run(() => friends._connectFB.activeInHierarchy && friends._head.TitleFb.activeSelf));
			Assert.Equal(Language.GetArray("UI.friends.connectFB").Length + 2, friends._connectFB.GetComponent<UIGroupAppear>().items.Length);

			// Connect: the account is bound, the game signs in again with Facebook and offers the reward.
			EngineHost.Click(friends._connectFB.transform.Find("Button").gameObject);
			Assert.True(Run(() => Find<ConnectFBReward>() != null && Find<ConnectFBReward>().GetComponentInChildren<Popup>().visible));
			Assert.Equal(1, Sent("game/bind").Length);
			long money = Global.userData.money;
			EngineHost.Click(Find<ConnectFBReward>().transform.Find("Container/Claim").gameObject);
			Assert.True(Run(() => Find<ConnectFBReward>() == null && Global.userData.money == money + GameServer.Server.FbReward));
			lock (Server) Assert.True(p.FbConnect == 2 && p.Money == money + GameServer.Server.FbReward);
			Assert.False(Global.isGuest);
		}

		[Fact]
		public void InvitingFriendsSendsOneAppRequestAndEarnsTheDailyReward()
		{
			if (Fresh()) return;
			// The player's Facebook friends, as the Facebook stand-in reads them.
			File.WriteAllText(Path.Combine(Data, "facebook_friends"), "f1 Fay\nf2 Gus Lee\n");
			GameServer.Player p = StartFacebook();
			Menu("Invite");
			UIFriends ui = Find<UIFriends>();
			Assert.True(Run(() => ui._friendInvite.activeInHierarchy && ui.virtualList.itemCount == 2 && UIFriends.canInviteFriends));
			Assert.Equal("Gus Lee", (string)((LitJson.JsonData)UIFriends.currentFriends[1])["name"]);
			Assert.True(UIFriends.friendsSelectedList.Cast<bool>().All(x => x));

			EngineHost.Click(ui._friendInvite.transform.Find("Invite").gameObject);
			Assert.True(Run(() => ui._getReward.activeInHierarchy));
			Assert.Equal("f1,f2", Form("userinvite/send")["target"]);
			lock (Server) Assert.Equal(new[] { "f1", "f2" }, p.Invited.OrderBy(x => x));

			int energy = Global.wheelData.energy;
			EngineHost.Click(ui._getReward.transform.Find("OK").gameObject);
			Assert.True(Run(() => Global.wheelData.energy == energy + 10 && !ui._getReward.activeInHierarchy));
			Assert.False(UIFriends.canInviteFriends);
			// Today's reward is taken: the friends screen says all are invited.
			Menu("Invite");
			Assert.True(Run(() => ui._friendInvitedAll.activeInHierarchy));
		}

		[Fact]
		public void AnInvitedFriendWhoJoinsEarnsTheInviteStepAndTheMessageReward()
		{
			if (Fresh()) return;
			GameServer.Player p = StartFacebook(q => { q.Invited.Add("f1"); q.Invited.Add("f2"); });
			Join("f1", "Fay");
			TapActivity("invite");
			Assert.True(Run(() => All<InviteActivityItem>().Length >= 2));
			InviteActivityItem first = All<InviteActivityItem>().Single(r => r.index.text == "Step 1"), second = All<InviteActivityItem>().Single(r => r.index.text == "Step 2");
			Assert.True(first.btn.activeSelf && first.icon.activeSelf && !second.btn.activeSelf);
			Assert.Equal("10 spins and 10,000 coins", first.des.text);
			long money = Global.userData.money;
			EngineHost.Click(first.btn.GetComponentInChildren<Button>().gameObject);
			Assert.True(Run(() => Global.userData.money == money + 10000));
			lock (Server) Assert.Equal(new[] { 1 }, p.InviteSteps);

			// The message centre has the friend's join, whose reward is claimed once.
			Menu("News");
			Assert.True(Run(() => All<UIMessageItem>().Any(r => r.RbgBtn.activeSelf)));
			UIMessageItem joined = All<UIMessageItem>().Single(r => r.RbgBtn.activeSelf);
			Assert.Equal("Fay", joined.Name.text);
			Assert.Equal(Language.GetText("UI.msg.inviteSuc"), joined.Msg.text);
			int energy = Global.wheelData.energy;
			EngineHost.Click(joined.RbgBtn);
			Assert.True(Run(() => Global.wheelData.energy == energy + 10));
			Assert.Equal(Server.Players.Values.Single(x => x.SiteUid == "f1").Uid.ToString(), Form("userinvite/eachReward")["fuid"]);
			lock (Server) Assert.DoesNotContain(p.Msgs, m => m.Type == 101);
		}

		[Fact]
		public void PassingFriendsWithABuildingShowsTheExceedNotice()
		{
			if (Fresh()) return;
			GameServer.Player p = StartFacebook(q => { q.Money = 100000; q.Levels = new[] { 5, 5, 5, 0, 0 }; });
			Menu("Build");
			GameObject cell = Find<UIIslandUpgrade>().transform.Find("Container/Content/Images/4/1").gameObject;
			Assert.True(Run(() => cell.activeInHierarchy));
			EngineHost.Click(cell);
			Assert.True(Run(() => Global.userData.stars == 16));
			// 15 stars to 16 passes Ann and Dee (15 each); the player's row comes last.
			Assert.True(Run(() => Find<ExceedFriend>() != null && Find<ExceedFriend>().popUp.visible));
			Transform c = Find<ExceedFriend>().transform.Find("Container");
			string[] rows = Enumerable.Range(0, 3).Select(i => c.Find("friend" + i + "/RankText").GetComponent<Text>().text + " " + c.Find("friend" + i + "/name").GetComponent<Text>().text).ToArray();
			Assert.Equal(new[] { "5 Ann", "6 Dee", "4 Tester" }, rows);
			Assert.False(c.Find("friend3").gameObject.activeSelf);
			lock (Server) Assert.Equal(16, p.Star);
		}
	}
}

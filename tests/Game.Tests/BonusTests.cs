/*
 * Tests the login's welcome gift, the activity list, the daily bonus, the online wheel and the
 * cash king banner. Each starts a player whose server record is set up first. Small helpers read
 * state off the UI: an activity's claim mark is its child 1, a popup counts as shown when its
 * Container child is active, and the wheel's spin is the button named lottery. Each test taps
 * through EngineHost, then compares the client's Global and activity data with the server's Player
 * record.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 13: the login's gift, the activity list, the daily bonus and the online wheel.</summary>
	public class BonusTests : PlayerWorld
	{
		/// <summary>Whether an activity's claim mark shows.</summary>
		static bool Marked(Component c) { return c.transform.GetChild(1).gameObject.activeSelf; }

		// The online wheel's spin button.
		static GameObject Lottery(UIOnline ui) { return ui.GetComponentsInChildren<Button>().First(b => b.name == "lottery").gameObject; }

		/// <summary>
		/// False for a popup not yet created, so it can sit directly inside a Run predicate.
		/// </summary>
		static bool Shown(Component popup) { return popup != null && popup.transform.Find("Container").gameObject.activeSelf; }

		[Fact]
		public void TheWelcomeGiftIsPaidOnceWithTheMoneyEffect()
		{
			if (Fresh()) return;
			GameServer.Player p;
			// The player is made under the device's guest id before Start, so that Start("guest")
			// signs in as this record.
			lock (Server) p = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
			p.Guide = 0;
			Start("guest");
			UIPushReward gift = null;
			Assert.True(Run(() => Shown(gift = Find<UIPushReward>())), "no welcome gift");
			Assert.Equal("Welcome back! You got 10 spins and 20,000 coins.", gift.GetComponentInChildren<Text>().text);
			// reward/action paid it on the server: the gift is gone there.
			Assert.Equal(30000, p.Money);
			Assert.DoesNotContain(p.Msgs, m => m.Type == 102);
			// The server has paid, but the client still shows 10,000 until the gift is closed.
			Assert.Equal(10000, Global.userData.money);
			EngineHost.Click(gift.transform.Find("Container/Close").gameObject);
			Transform coins = null;
			// Closing starts the money effect: a RewardMoney clone under the camera, which must
			// become active.
			Assert.True(Run(() => (coins = Global.camera.transform.Find("RewardMoney(Clone)")) != null && coins.gameObject.activeSelf, 300), "no coins shown");
			// Only after the login task queue has finished does the client hold the 30,000 and 60
			// energy, with the coins effect hidden again.
			Assert.True(Run(() => !Mogo.Util.LoginTaskQueue.running, 900));
			Assert.Equal(30000, Global.userData.money);
			Assert.Equal(60, Global.wheelData.energy);
			Assert.False(coins.gameObject.activeSelf);
		}

		[Fact]
		public void TheActivitiesFromTheLoginShowTheirClaims()
		{
			if (Fresh()) return;
			// One online spin left makes the online wheel's activity carry a claim mark.
			Begin(x => x.OnlineLeft = 1);
			// A guest has no invite activity; the first-pay offer runs three days.
			Assert.Equal(new[] { "olTime", "loginReward", "firstPay" }, ActivityCenter.mInstance.activitieDatas.Select(d => d.id));
			Assert.Equal(3, ActivityCenter.mInstance.GetComponentsInChildren<ActButton>(true).Length);
			Assert.True(Run(() => Marked(Act("olTime")) && Marked(Act("loginReward")), 100));
			Assert.True(Marked(Find<ActiveSpread>()));
			Assert.Equal(Vector2.zero, ((RectTransform)ActivityCenter.mInstance.transform.GetChild(0)).anchoredPosition);
			// Opening the online wheel clears its mark.
			EngineHost.Click(Act("olTime").gameObject);
			Assert.True(Run(() => Shown(Find<UIOnline>()), 100));
			Assert.False(Marked(Act("olTime")));
		}

		[Fact]
		public void TheDailyBonusShowsTheDayAndGrantsItOnce()
		{
			if (Fresh()) return;
			// Two days taken up to yesterday: today is the third, food for the pet.
			GameServer.Player p = Begin(x =>
			{
				// Island 3, a followed pet with one petFeedTili, two daily claims taken, the last
				// of them yesterday.
				x.Island = 3;
				var pet = new GameServer.Pet { Id = 1 };
				pet.Items["petFeedTili"] = 1;
				x.Pets.Add(pet);
				x.Follow = 0;
				x.DailyCount = 2;
				x.DailyDay = Server.Day - 1;
			});
			EngineHost.Click(Act("loginReward").gameObject);
			UIDailyBonusItem[] items = null;
			// More than three items, so items[2] exists for the checks below.
			Assert.True(Run(() => (items = Find<UIDailyBonus>().GetComponentsInChildren<UIDailyBonusItem>()).Length > 3, 300), "no days shown");
			// Hooks mark the two days already taken; the claim button shows only on today's.
			Assert.Equal(new[] { true, true, false }, items.Take(3).Select(i => i.hook.activeSelf));
			Assert.Equal(new[] { false, false, true }, items.Take(3).Select(i => i.claim.gameObject.activeSelf));
			Assert.Equal("Day 3", items[2].dayIndex.text);
			Assert.Equal("X 5", items[2].num.text);
			// Day 2 paid $30,000; day 3 pays five of the pet food.
			Assert.Equal("$30,000", items[1].num.text);
			EngineHost.Click(items[2].claim.gameObject);
			// The 1 food plus day 3's five gives 6, on the client's pet and on the server.
			Assert.True(Run(() => Pet.currentPet.items["petFeedTili"] == 6, 600), "the food never came");
			Assert.Equal(6, p.Pet.Items["petFeedTili"]);
			Assert.Equal(3, p.DailyCount);
			// Taken: the activity is done and its button gone; the list shows no claim any more.
			Assert.True(ActivityCenter.mInstance.activitieDatas[1].isDone);
			// activitieDatas[1] is loginReward, in the order the activity test checks.
			Assert.Equal(2, ActivityCenter.mInstance.GetComponentsInChildren<ActButton>(true).Length);
			UIDailyBonus.Show();
			// Waiting for items[1].hook makes sure the list was rebuilt after Show.
			Assert.True(Run(() => (items = Find<UIDailyBonus>().GetComponentsInChildren<UIDailyBonusItem>()).Length > 3 && items[1].hook.activeSelf, 300));
			Assert.DoesNotContain(items, i => i.claim.gameObject.activeSelf);
			// Exactly one dailybonus/reward request: the claim went once.
			Assert.Single(Sent("dailybonus/reward"));
		}

		[Fact]
		public void TheOnlineWheelGrantsTheWonPrize()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x => x.OnlineLeft = 2);
			EngineHost.Click(Act("olTime").gameObject);
			UIOnline ui = Find<UIOnline>();
			// Waits until all eight prize items are built.
			Assert.True(Run(() => ui.GetComponentsInChildren<UIOnlineItem>().Length == 8, 100), "no prizes shown");
			Text left = ui.transform.Find("leftCount").GetComponent<Text>();
			Assert.Equal("Spins left: 2", left.text);
			EngineHost.Click(Lottery(ui));
			UIOnlineReward reward = null;
			Assert.True(Run(() => Shown(reward = Find<UIOnlineReward>()), 1500), "no prize shown");
			// The server took the spin while answering, before the prize is closed.
			Assert.Equal(1, p.OnlineLeft);
			Assert.StartsWith("X ", reward.GetComponentsInChildren<Text>().First(t => t.name == "num").text);
			EngineHost.Click(reward.transform.Find("Container/Close").gameObject);
			// Closed: the prize is applied, and the wheel shows again with one spin.
			Assert.True(Run(() => Shown(ui), 100));
			// The client applies the prize only after close, and then matches the server.
			Assert.Equal(p.Money, Global.userData.money);
			Assert.Equal(p.Tili, Global.wheelData.energy);
			// Money above 30,000 or energy above 60, the starting values this test takes.
			Assert.True(Global.userData.money > 30000 || Global.wheelData.energy > 60);
			Assert.Equal("Spins left: 1", left.text);
		}

		[Fact]
		public void ANewRichestPlayerBecomesTheWheelsCashKing()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Text name = Find<Wheel>().transform.Find("CashKingBanner/name").GetComponent<Text>();
			// Eve is the richest before the change.
			Assert.Equal("Eve", name.text);
			GameServer.Player ann;
			lock (Server)
			{
				ann = Server.Players.Values.First(x => x.Name == "Ann");
				// 5,000,000 makes Ann the richest. The change is made only on the server.
				ann.Money = 5000000;
			}
			// The server tells of the change on a heartbeat; the banner drops, changes and rises.
			Assert.True(Run(() => name.text == "Ann", 1500), "the banner never changed");
			Assert.Equal(5000000, Global.wheelData.cashKing.money);
			// The server also records Ann as the player's King.
			Assert.Equal(ann.Uid, p.King);
		}

		[Fact]
		public void TheLastOnlineSpinClosesTheWheelAndARefusedSpinIsGivenBack()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x => x.OnlineLeft = 1);
			EngineHost.Click(Act("olTime").gameObject);
			UIOnline ui = Find<UIOnline>();
			Assert.True(Run(() => ui.GetComponentsInChildren<UIOnlineItem>().Length == 8, 100), "no prizes shown");
			// Spent elsewhere meanwhile: the server refuses, the spin is given back.
			lock (Server) p.OnlineLeft = 0;
			EngineHost.Click(Lottery(ui));
			// The refused spin shows the bad-network tip.
			Assert.True(Run(() => Tip() == Language.GetText("Common.badNetworks"), 300));
			// The client's count goes back to 1.
			Assert.Equal(1, OnlineData.leftCount);
			// Restored, so the second spin is accepted.
			lock (Server) p.OnlineLeft = 1;
			EngineHost.Click(Lottery(ui));
			UIOnlineReward reward = null;
			Assert.True(Run(() => Shown(reward = Find<UIOnlineReward>()), 1500), "no prize shown");
			// While the prize shows, the wheel itself is hidden.
			Assert.False(Shown(ui));
			EngineHost.Click(reward.transform.Find("Container/Close").gameObject);
			Assert.True(Run(() => Global.userData.money == p.Money && Global.wheelData.energy == p.Tili, 600), "the prize never came");
			// None left: the wheel's button is off.
			TapActivity("olTime");
			Assert.True(Run(() => Shown(ui), 100));
			// With no spins left, the lottery button cannot be tapped.
			Assert.False(Lottery(ui).GetComponent<Button>().interactable);
			// Calling Lottery directly, past the button, still must send nothing.
			ui.Lottery();
			// The predicate is never true, so the game simply runs up to Run's limit of 10,
			// leaving time for a stray request to arrive.
			Run(() => false, 10);
			// Two action/reward requests in all: the refused spin and the won one.
			Assert.Equal(2, Sent("action/reward").Length);
		}
	}
}

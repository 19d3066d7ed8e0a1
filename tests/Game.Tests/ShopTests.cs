/*
 * Drives the shop through the running game and checks both what the game shows and what the game
 * server records. Open starts a player, waits for the product lists, opens the shop from the menu
 * and clicks a tab. Rows reads the drawn list items sorted by their price text, so that tests can
 * pick rows by index. Order and Query read the server's one order and the game's latest query
 * about it. PayWhenAsked marks that order paid only after the game has started asking, so delivery
 * has to come through the server. Each test calls Fresh first and returns at once in the runner's
 * copy.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 8: the shop's lists from paycenter/get/, buying through the Ixnelix payment (the
	/// platform of this build), and delivery of a paid order. Only these tests pay an order.</summary>
	public class ShopTests : World
	{
		/// <summary>
		/// The server's record of the signed-in player, set by Open or by a test that starts the
		/// game itself; its Money, Tili and Payer are compared with the client's copies.
		/// </summary>
		GameServer.Player player;

		/// <summary>A player in the game with the product lists back; the shop open (on spins, as the
		/// menu opens it), then the tab clicked that lists count products (0 coins, 2 items).</summary>
		UIShopListItem[] Open(int tab = 0, int count = 3)
		{
			player = StartPlaying();
			// Waits up to 600 frames for the product lists, so the row count checked below comes
			// from the lists the login fetched.
			Assert.True(Run(() => PaymentData.IsDataBack(), 600));
			Menu("Shop");
			Assert.True(Run(() => Find<UIShop>().transform.Find("Container").GetComponent<Popup>().visible));
			// Tab indexes used in these tests: 0 lists coins (three packs) and 2 lists items
			// (Bounty and Fish).
			EngineHost.Click(Find<UIShop>().tabGroup.buttons[tab].gameObject);
			Assert.True(Run(() => Rows().Length == count, 300));
			// The condition never holds, so this always runs 30 idle frames, letting the rows'
			// texts fill in before they are read.
			Run(() => false, 30);
			return Rows();
		}

		static UIShopListItem[] Rows()
		{
			// Sorting by the price text fixes the row order. For the coin tab, "$0.99" < "$4.99" <
			// "$9.99" as strings, which matches the price order only while every price has the
			// same number of digits.
			return UnityEngine.Object.FindObjectsOfType<UIShopListItem>().OrderBy(r => r.price.text).ToArray();
		}

		GameServer.Order Order()
		{
			// SingleOrDefault gives null when no order was placed, which the items test checks,
			// and throws if there are two. The lock is the same one the tests hold while changing
			// the server.
			lock (Server) return Server.Orders.Values.SingleOrDefault();
		}

		GameServer.Req Query()
		{
			// The newest status query the game sent for an order, or null until the first one
			// arrives.
			return Sent("paycenter/query").LastOrDefault();
		}

		/// <summary>The platform tells the game server of the payment once the game asks after its order.</summary>
		void PayWhenAsked()
		{
			// Marking the order only after a query arrives shows that the game polls for it. The
			// first MarkPaid must succeed, while APaidOrderIsDeliveredOnce expects a second one to
			// fail.
			Assert.True(Run(() => Query() != null, 300));
			Assert.True(Server.MarkPaid(Query().Form["orderId"]));
		}

		[Fact]
		public void TheShopListsPricesAndBonusesAndAnUnpaidPurchaseGivesNothing()
		{
			if (Fresh()) return;
			UIShopListItem[] rows = Open();
			// Because of the sort, rows[0] is the 99-cent pack and rows[1] the $4.99 pack.
			Assert.Equal(new[] { "$0.99", "$4.99", "$9.99" }, rows.Select(r => r.price.text));
			Assert.Equal("50,000", rows[0].original.GetComponent<Text>().text);
			Assert.False(rows[0].flag.activeSelf);
			// 300,000 coins with a 20% bonus.
			Assert.True(rows[1].flag.activeSelf);
			Assert.Equal("+20%", rows[1].flag.GetComponentInChildren<Text>().text);
			// The send label shows the coins with the bonus added: 300,000 plus 20% is 360,000.
			Assert.Equal("360,000", rows[1].send.transform.GetChild(0).GetComponent<Text>().text);
			long money = Global.userData.money, serverMoney = player.Money;

			// activeTimes counts raised loading masks. The click must raise exactly one, and the
			// unpaid purchase must lower it again within 300 frames.
			int masks = GameLoading.activeTimes;
			EngineHost.Click(rows[1].btn.gameObject);
			Assert.Equal(masks + 1, GameLoading.activeTimes);
			Assert.True(Run(() => GameLoading.activeTimes == masks, 300));
			// 100 idle frames give any late delivery time to show before the balances are
			// compared.
			Run(() => false, 100);
			GameServer.Order order = Order();
			Assert.Equal("money2", order.Pid);
			Assert.Equal("store", order.Src);
			Assert.Equal("ixneLix/order", order.Type);
			Assert.False(order.Paid);
			// An unpaid purchase leaves both balances as they were, and the game never asks the
			// server about the order.
			Assert.Equal(money, Global.userData.money);
			Assert.Equal(serverMoney, player.Money);
			Assert.Empty(Sent("paycenter/query"));
		}

		[Fact]
		public void TheItemsTabSellsBountiesOnlyToConnectedPlayers()
		{
			if (Fresh()) return;
			UIShopListItem[] rows = Open(2, 2);
			Assert.Equal(new[] { "Bounty", "Fish" }, rows.Select(r => r.original.GetComponent<Text>().text).OrderBy(t => t));
			// The bounty is found by its type rather than by its index in the sorted rows.
			UIShopListItem bounty = rows.Single(r => r.type == ShopType.Wanted);
			Assert.Equal("$0.99", bounty.price.text);
			// A guest is asked to connect first.
			EngineHost.Click(bounty.btn.gameObject);
			// A guest who clicks the bounty gets the Facebook-connect popup in place of a
			// purchase, so no order reaches the server.
			Assert.True(Run(() => Find<UIWantedConnectFB>() != null && Find<UIWantedConnectFB>().popup.visible, 300));
			Assert.Null(Order());
		}

		[Fact]
		public void APaidOrderIsDeliveredOnce()
		{
			if (Fresh()) return;
			UIShopListItem[] rows = Open();
			long money = Global.userData.money, serverMoney = player.Money;
			// The next platform purchase reports success, but the server's order stays unpaid
			// until PayWhenAsked marks it.
			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			EngineHost.Click(rows[1].btn.gameObject);
			PayWhenAsked();
			Assert.True(Run(() => Global.userData.money != money, 300));
			// The server's push and the order's query both report it paid; the goods come once, 360,000 with the bonus.
			Run(() => false, 300);
			// After the 300 extra frames, both balances have risen by 360,000 exactly once,
			// although two paths reported the payment.
			Assert.Equal(money + 360000, Global.userData.money);
			Assert.Equal(serverMoney + 360000, player.Money);
			Assert.Equal(0, GameLoading.activeTimes);
			// The order is already paid, so marking it again fails.
			Assert.False(Server.MarkPaid(Order().Id));
		}

		[Fact]
		public void AnOrderTheServerNeverConfirmsEndsWithANetworkErrorAfterFiveQueries()
		{
			if (Fresh()) return;
			UIShopListItem[] rows = Open();
			long money = Global.userData.money;
			// The payment says paid, but the game server never hears of it.
			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			// The $0.99 pack: the platform reports it paid, but the server's order is never
			// marked, so every query answers unpaid.
			EngineHost.Click(rows[0].btn.gameObject);
			// Up to 1500 frames for the polling to give up and show the bad-network tip.
			Assert.True(Run(() => Find<TopTip>() != null && Find<TopTip>().data.message == Language.GetText("Common.badNetworks"), 1500));
			// The game gives up after exactly five queries, with the mask cleared and no coins
			// added.
			Assert.Equal(5, Sent("paycenter/query").Length);
			Assert.Equal(0, GameLoading.activeTimes);
			Assert.Equal(money, Global.userData.money);
			Assert.False(Order().Paid);
		}

		[Fact]
		public void TheQuickPaymentOffersTheNearestEnergyPackWithItsBonus()
		{
			if (Fresh()) return;
			player = StartPlaying();
			// Tili is the server's spin count and energy the client's; both must rise by the same
			// 45.
			int tili = player.Tili, energy = Global.wheelData.energy;
			// As the wheel offers it when out of energy.
			ShortCutManager.Show(ShopType.Energy);
			UIQuickPayment quick = Find<UIQuickPayment>();
			Text price = quick.transform.Find("Container/price").GetComponent<Text>();
			Assert.True(Run(() => price.text != "", 600));
			Assert.Equal("$0.99", price.text);
			// 30 spins, the player's habit, with the quick payment's 50% bonus.
			Assert.Equal("+45", quick.transform.Find("Container/energyNum").GetComponent<Text>().text);
			EngineHost.Click(quick.btn.gameObject);
			// The button is off while the purchase runs and comes back within 300 frames after the
			// unpaid purchase ends.
			Assert.False(quick.btn.interactable);
			Assert.True(Run(() => quick.btn.interactable, 300));
			Assert.Equal(0, GameLoading.activeTimes);
			// Closed and offered again.
			EngineHost.Click(quick.transform.Find("Container/Close").gameObject);
			Assert.True(Run(() => !UIQuickPayment.isActive && !Global.isPopup, 100));
			ShortCutManager.Show(ShopType.Energy);
			// Offered again, the popup must have a live button and a filled price.
			Assert.True(Run(() => quick.btn.interactable && price.text != "", 300));

			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			EngineHost.Click(quick.btn.gameObject);
			PayWhenAsked();
			Assert.True(Run(() => !UIQuickPayment.isActive, 300));
			// The server has already been credited when the popup closes, while the client's
			// energy can lag, so it is waited for.
			Assert.Equal(tili + 45, player.Tili);
			Assert.True(Run(() => Global.wheelData.energy == energy + 45, 600));
			// More offers opens the shop on the spins.
			ShortCutManager.Show(ShopType.Energy);
			GameObject more = quick.transform.Find("Container/More").gameObject;
			Assert.True(Run(() => more.activeInHierarchy, 60));
			EngineHost.Click(more);
			// The shop opens on the spins tab, where both rows are energy products.
			Assert.True(Run(() => Rows().Length == 2 && Rows().All(r => r.type == ShopType.Energy), 300));
		}

		[Fact]
		public void ShortOfCoinsTheQuickPaymentOffersThePackThatCoversIt()
		{
			if (Fresh()) return;
			player = StartPlaying(x => x.Payer = true);
			// 60,000 short: the $0.99 pack's 50,000 coins fall short, the $4.99 pack's 450,000
			// (with its 50% bonus) cover it.
			ShortCutManager.quickPayMoeny = Global.userData.money + 60000;
			ShortCutManager.Show(ShopType.Money);
			Text price = Find<UIQuickPayment>().transform.Find("Container/price").GetComponent<Text>();
			Assert.True(Run(() => price.text != "", 600));
			Assert.Equal("$4.99", price.text);
		}

		[Fact]
		public void ShortOfCoinsDuringTheFirstPayOfferShowsTheOfferWhichEndsOnceBought()
		{
			if (Fresh()) return;
			player = StartPlaying();
			// A new player's first-pay offer has to be live, not timed out, before the shortfall
			// is set.
			Assert.True(Run(() => UIFirstPay.mInstance != null && !UIFirstPay.isTimeOut, 300));
			long money = Global.userData.money;
			ShortCutManager.quickPayMoeny = 500000;
			ShortCutManager.Show(ShopType.Money);
			UIFirstPay offer = UIFirstPay.mInstance;
			Text price = offer.transform.Find("Container/Body/Button/Text").GetComponent<Text>();
			Assert.True(Run(() => price.text != "", 600));
			// While the offer is live, the shortfall shows it in place of the quick payment.
			Assert.False(UIQuickPayment.isActive);
			Assert.Equal("$0.99", price.text);
			Assert.Equal("100,000", offer.transform.Find("Container/Body/BackGround/kuang/Goods/GoldNum").GetComponent<Text>().text);
			Assert.Equal("50", offer.transform.Find("Container/Body/BackGround/kuang/Goods/SpinNum").GetComponent<Text>().text);
			// Closed and offered again.
			EngineHost.Click(offer.transform.Find("Container/Body/Close").gameObject);
			Assert.True(Run(() => !UIFirstPay.popUp.visible && !Global.isPopup, 100));
			ShortCutManager.Show(ShopType.Money);
			Assert.True(Run(() => UIFirstPay.popUp.visible, 100));

			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			EngineHost.Click(offer.transform.Find("Container/Body/Button").gameObject);
			PayWhenAsked();
			// The order's Src names the first-pay offer, where shop purchases carry "store".
			Assert.Equal("firstPay_build", Order().Src);
			// Buying ends the offer, brings its 100,000 coins and makes the player a payer on the
			// server.
			Assert.True(Run(() => UIFirstPay.isTimeOut, 300));
			Assert.True(Run(() => Global.userData.money == money + 100000, 600));
			Assert.True(player.Payer);
		}

		[Fact]
		public void FeedingWithoutFishOffersFishWhichReachThePet()
		{
			if (Fresh()) return;
			lock (Server)
			{
				// The player is built by hand so the pet starts with no fish. petFeedTili at 0 is
				// the count the purchase later raises to 10, and Guide 0 skips the newbie guide.
				player = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
				player.Guide = 0;
				player.Pets.Add(new GameServer.Pet { Id = 1, Tili = 10 });
				player.Pets[0].Items["petFeedTili"] = 0;
				player.Follow = 0;
			}
			Start("guest");
			// Waits for the game, the current pet and the payment lists before feeding.
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing && Pet.currentPet != null && PaymentData.IsDataBack(), 3000));
			// Feeding with no fish opens the pet's quick payment.
			Pet.Feed();
			UIPetQuickPayment quick = Find<UIPetQuickPayment>();
			Assert.True(Run(() => quick.price.text != "", 300));
			Assert.Equal("$0.99", quick.price.text);
			Ixnelix.IxnelixPayment.NextPurchasePaid = true;
			EngineHost.Click(quick.btn.gameObject);
			PayWhenAsked();
			Assert.Equal("feed1", Order().Pid);
			// The feed1 product brings 10 fish, seen in both the client's food count and the
			// server's item count.
			Assert.True(Run(() => Pet.curFoodNum == 10, 600));
			Assert.Equal(10, player.Pet.Items["petFeedTili"]);
		}

		[Fact]
		public void OnTencentDiamondsGoThroughTheTencentPaymentWhichAnswersUnpaid()
		{
			if (Fresh()) return;
			// The QQ1 written to the device folder matches the key login3:QQ1 of the player made
			// below.
			System.IO.File.WriteAllText(System.IO.Path.Combine(Data, "ysdk_user_1"), "QQ1");
			lock (Server)
			{
				player = Server.NewPlayer("login3:QQ1", "Tester");
				player.Guide = 0;
				player.Diamond = 100;
			}
			Start("qq");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing && PaymentData.IsDataBack(), 3000));
			// On this login the diamonds live in tencentUserData.
			Assert.Equal(100, Global.tencentUserData.diamond);
			Menu("Shop");
			Assert.True(Run(() => Find<UIShop>().transform.Find("Container").GetComponent<Popup>().visible));
			// Tab 3 is the diamond tab.
			EngineHost.Click(Find<UIShop>().tabGroup.buttons[3].gameObject);
			// Six tiers; the three that fit the list's view are drawn.
			Assert.True(Run(() => Rows().Length == 3, 300));
			Run(() => false, 30);
			// This order follows the sort on the price text, not the size of the tiers.
			Assert.Equal(new[] { "120颗钻石", "300颗钻石", "60颗钻石" }, Rows().Select(r => r.original.GetComponent<Text>().text));
			EngineHost.Click(Rows().Single(r => r.price.text == "12").btn.gameObject);
			Run(() => false, 60);
			// After 60 frames nothing has changed: no mask is left, the diamonds are still 100 on
			// both sides, and no tencentPay/buy request was sent.
			Assert.Equal(0, GameLoading.activeTimes);
			Assert.Equal(100, Global.tencentUserData.diamond);
			Assert.Equal(100, player.Diamond);
			Assert.Empty(Sent("tencentPay/buy"));
		}
	}
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 6: build, upgrade and repair the island's buildings; find the next island.</summary>
	public class IslandTests : World
	{
		// A click on a level's picture in the build panel (building_level), opening the panel with
		// its head button where a purchase has closed it.
		static void ClickLevel(int building, int level)
		{
			UIIslandUpgrade panel = Find<UIIslandUpgrade>();
			GameObject cell = panel.transform.Find("Container/Content/Images/" + building + "/" + level).gameObject;
			GameObject head = panel.transform.Find("Container/Button").gameObject;
			Assert.True(EngineHost.RunUntil(() =>
			{
				if (!UIIslandUpgrade.isShow && head.activeInHierarchy) EngineHost.Click(head);
				return cell.activeInHierarchy;
			}, 300), "the build panel never opened");
			EngineHost.Click(cell);
		}

		// The build panel's head button opens and closes it.
		static void ToggleBuild() { EngineHost.Click(Find<UIIslandUpgrade>().transform.Find("Container/Button").gameObject); }

		static string Price(int building, int level)
		{
			return Find<UIIslandUpgrade>().transform.Find("Container/Content/Prices/" + building + "/" + level).GetComponent<Text>().text;
		}

		// The player goes to the island from the menu, where the build button works.
		void ToIsland()
		{
			Menu("Island");
			Assert.True(Run(() => Global.camera.status == CameraStatus.Island));
		}

		[Fact]
		public void BuyingLevelsSpendsCoinsAndAddsStars()
		{
			if (Fresh()) return;
			GameServer.Player p = StartPlaying(x => x.Money = 2000, quiet: true);
			ToIsland();
			ToggleBuild();
			Assert.True(Run(() => Price(1, 1) != ""));
			Assert.Equal("500", Price(1, 1));
			Assert.Equal("<color=#ff2a00>2,500</color>", Price(5, 1));
			Assert.Equal(4, UIIslandUpgrade.canBuildNum);
			ClickLevel(1, 1);
			ClickLevel(2, 1);
			Assert.True(Run(() => Global.userData.stars == 2 && Sent("userplanet/buy").Length == 2));
			lock (Server) Assert.Equal(new[] { 1, 1, 0, 0, 0 }, p.Levels);
			Assert.Equal(500, Global.userData.money);
			Assert.Equal(500, p.Money);
			Assert.Equal(new[] { 1, 1, 0, 0, 0 }, Global.islandData.buildings);
			Assert.Equal(0, UIIslandUpgrade.canBuildNum);
		}

		[Fact]
		public void ShortOfCoinsOffersQuickPaymentAndTheServerHasTheLastWord()
		{
			if (Fresh()) return;
			GameServer.Player p = StartPlaying(x => { x.Money = 600; x.Payer = true; }, quiet: true);
			ToIsland();
			ToggleBuild();
			Assert.True(Run(() => Price(1, 1) != ""));
			ClickLevel(2, 1);
			Assert.True(UIQuickPayment.isActive);
			Assert.Equal(1000, ShortCutManager.quickPayMoeny);
			Assert.Equal(0, Sent("userplanet/buy").Length);
			// Coins spent elsewhere meanwhile: the server refuses, the coins and the level come back.
			lock (Server) p.Money = 300;
			ClickLevel(1, 1);
			Assert.Equal((1, 100L), (Global.islandData.buildings[0], Global.userData.money));
			Assert.True(Run(() => Find<TopTip>() != null && Find<TopTip>().data.message == "Not enough coins."));
			Assert.Equal((0, 300L), (Global.islandData.buildings[0], Global.userData.money));
			lock (Server) Assert.Equal(0, p.Levels[0]);
		}

		[Fact]
		public void ADamagedBuildingIsRepaired()
		{
			if (Fresh()) return;
			GameServer.Player p = StartPlaying(x => { x.Levels[0] = 2; x.Levels[1] = 1; x.Status[0] = 1; }, quiet: true);
			ToIsland();
			RepairButton button = Find<RepairPanel>().buttons[0];
			Assert.True(Run(() => button.gameObject.activeSelf));
			Assert.False(Find<RepairPanel>().buttons[1].gameObject.activeSelf);
			// The shown button takes clicks from its first frame on.
			Run(() => false, 1);
			EngineHost.Click(button.gameObject);
			Assert.True(Run(() => Sent("userplanet/repair").Length == 1 && Global.islandData.buildingsStatus[0] == 0));
			lock (Server) Assert.Equal("1", Server.Requests.Single(r => r.Path == "userplanet/repair").Form["id"]);
			Assert.True(Run(() => Global.userData.money == 9500));
			lock (Server) Assert.Equal((9500L, 0, 2), (p.Money, p.Status[0], p.Levels[0]));
			Assert.Equal(3, Global.userData.stars);
		}

		[Fact]
		public void TheLastLevelCompletesTheIslandAndTheNextIsFound()
		{
			if (Fresh()) return;
			GameServer.Player p = StartPlaying(x => x.Levels = new[] { 5, 5, 5, 5, 4 }, quiet: true);
			ToIsland();
			ToggleBuild();
			Assert.True(Run(() => Price(5, 5) != ""));
			ClickLevel(5, 5);
			Assert.True(Run(() => Find<FindNewIslandPanel>()?.title1.text == "New island found!"));
			Assert.Equal("Island 1", Find<FindNewIslandPanel>().title2.text);
			// A finished island has nothing left to build.
			ToggleBuild();
			Assert.False(UIIslandUpgrade.isShow);
			EngineHost.Click(Find<FindNewIslandPanel>().confirmButton.gameObject);
			Assert.True(Run(() => Global.islandData.islandId == 2 && Global.camera.status == CameraStatus.Play));
			lock (Server) Assert.Equal((2, 25, 25500L, 70), (p.Island, p.Star, p.Money, p.Tili));
			Assert.Equal(new int[5], Global.islandData.buildings);
			Assert.Equal(1000, Global.islandData.prices[0, 0]);
			Assert.Equal(25, Global.userData.stars);
			// The wheel hands out the new island's prize and can spin again.
			Assert.True(Run(() => Global.userData.money == 25500 && Global.wheelData.energy == 70 && !WheelButton.IsWheeling()));
		}
	}
}

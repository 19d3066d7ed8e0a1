using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 15-17: the newbie guide, the update check, the reports.</summary>
	public class GuideTests : MenuWorld
	{
		[Fact]
		public void StartOffersANewerVersionThatMayWait()
		{
			if (Fresh()) return;
			Server.Version = "1.2.0";
			lock (Server) Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester").Guide = 0;
			Start("guest");
			UpdatePanel panel = null;
			Assert.True(Run(() => (panel = Find<UpdatePanel>()) != null && panel.canvasGroup.alpha == 1));
			Assert.True(panel.laterButton.gameObject.activeSelf);
			Assert.Equal(Language.GetText("Update.content"), panel.content.text);
			Assert.Equal(Utils.AddVersionFlag("1.2.0"), panel.newVersion.text);
			Assert.Equal(Utils.AddVersionFlag("1.0.0"), panel.oldVersion.text);
			EngineHost.Click(panel.laterButton.gameObject);
			Assert.True(Run(() => !panel.gameObject.activeSelf && Global.gameStatus == GameStatus.Playing));
		}

		[Fact]
		public void ManualCheckSaysLatestOrForcesTheUpdate()
		{
			if (Fresh()) return;
			Begin();
			SettingsPanel settings = Settings();
			EngineHost.Click(settings.aboutButton.gameObject);
			AboutPanel about = null;
			Assert.True(Run(() => (about = Find<AboutPanel>()) != null && about.version.text != ""));
			Assert.Equal("Version: 1.0.0", about.version.text);
			Assert.Equal("User ID: " + Global.userData.uid, about.userId.text);
			EngineHost.Click(about.updateButton.gameObject);
			Assert.False(about.gameObject.activeSelf);
			Assert.True(Run(() => Tip() == Language.GetText("Update.latestVerison")));
			Assert.Null(Find<UpdatePanel>());

			// Below the lowest version that may play, the panel offers no way to wait.
			Server.Version = Server.MinVersion = "1.1.0";
			EngineHost.Click(settings.aboutButton.gameObject);
			Assert.True(Run(() => about.gameObject.activeSelf));
			EngineHost.Click(about.updateButton.gameObject);
			UpdatePanel panel = null;
			Assert.True(Run(() => (panel = Find<UpdatePanel>()) != null && panel.canvasGroup.alpha == 1));
			Assert.False(panel.laterButton.gameObject.activeSelf);
			Assert.Equal(Language.GetText("Update.forceContent"), panel.content.text);
		}

		/// <summary>The player presses the wheel's button once the wheel is free.</summary>
		void Spin(int step)
		{
			Assert.True(Run(() => Global.userData.guide == step && Global.camera.status == CameraStatus.Play && !WheelButton.IsWheeling() && NewbieGuide.wheelButtonEnabled, 900), "no spin at step " + step);
			Find<Wheel>().wheelButton.SendMessage("_ButtonClick");
			Assert.True(Run(() => WheelButton.IsWheeling()));
		}

		/// <summary>Runs until the guide's hand points at something new (not the wheel); that.</summary>
		Transform Pointed()
		{
			GuideClick hand = Find<NewbieGuide>().click;
			Transform wheel = Find<Wheel>().wheelButton.transform;
			Assert.True(Run(() => hand.content.gameObject.activeSelf && hand.target.transform != wheel && hand.target.transform != tapped && hand.target.transform.gameObject.activeInHierarchy, 900), "no hand at step " + Global.userData.guide);
			return tapped = hand.target.transform;
		}
		Transform tapped;

		/// <summary>The player reads the result a moment, confirms it; runs until back at the wheel.</summary>
		void Confirm()
		{
			Assert.True(Run(() => Find<ConfirmPanel>() != null), "no result at step " + Global.userData.guide);
			Run(() => false, 90);
			EngineHost.Click(Find<ConfirmPanel>().confirmButton.gameObject);
			Assert.True(Run(() => Global.camera.status == CameraStatus.Play && Find<ConfirmPanel>() == null), "not back at step " + Global.userData.guide);
		}

		/// <summary>The player swipes, once the guide's hint shows or, with coins left to build more, once the camera is free.</summary>
		void Swipe(Lean.SwipeDirection direction)
		{
			GuideSwipe hint = Find<NewbieGuide>().swipe;
			Assert.True(Run(() => hint.content.gameObject.activeSelf || direction == Lean.SwipeDirection.Right && !Global.camera.focusing && !Global.isPopup, 900), "no swipe at step " + Global.userData.guide);
			Global.camera.OnFingerSwipe(new Lean.LeanFinger { Direction = direction });
		}

		static readonly string[] answeredByTheGuide = { "zhuanpan/play", "userplanet/buy", "userweapon/attack", "userweapon/steal", "userplanet/get", "guideLocal/freeEnergy" };

		[Fact]
		public void ANewPlayerIsLedThroughTheGuideWhoseEndUnlocksTheMenu()
		{
			if (Fresh()) return;
			GameServer.Player p;
			lock (Server) p = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			GameObject buy = Find<UIMain>().transform.Find("Left/BuyArea").gameObject;
			Button menu = GameObject.Find("UI_Menu").transform.Find("Foot/Button").GetComponent<Button>();
			Assert.Equal(1, Global.userData.guide);
			Assert.False(buy.activeSelf);
			Assert.False(menu.interactable);

			// The first spin pays for a building: the guide shows the way to the island, its build button and the building.
			Spin(1);
			Swipe(Lean.SwipeDirection.Left);
			UIIslandUpgrade build = Find<UIIslandUpgrade>();
			Assert.Equal(build.transform.Find("Container/Button"), Pointed());
			EngineHost.Click(tapped.gameObject);
			Assert.Equal(build.transform.Find("Container/Content/Images/3/1"), Pointed());
			EngineHost.Click(tapped.gameObject);
			Swipe(Lean.SwipeDirection.Right);
			// Energy, an attack, money, a shield, money, then the player is attacked and the shield holds.
			Spin(3);
			Spin(4);
			EngineHost.Click(Pointed().gameObject);
			Confirm();
			for (int step = 5; step <= 8; step++) Spin(step);
			Assert.True(Run(() => Global.userData.guide == 10, 900), "never attacked");
			// Revenge on the attacker from the revenge tab, money, then a steal.
			Spin(10);
			Spin(11);
			for (int i = 0; i < 3; i++) EngineHost.Click(Pointed().gameObject);
			Confirm();
			Spin(12);
			Spin(13);
			IslandButton[] islands = null;
			Assert.True(Run(() => (islands = GameObject.Find("StealSelect")?.GetComponent<StealSelect>().buttons.Where(b => b.button.interactable).ToArray())?.Length == 3), "no islands to steal from");
			EngineHost.Click(islands[1].gameObject);
			Confirm();
			Spin(14);
			// At the end a guest is given free energy.
			GuideFreeEnergy free = null;
			Assert.True(Run(() => (free = Find<GuideFreeEnergy>()) != null, 900), "no free energy");
			EngineHost.Click(free.transform.Find("Popup/Button").gameObject);
			Assert.True(Run(() => Global.userData.guide == 0 && menu.interactable && buy.activeSelf && Global.wheelData.energy == 28, 300));

			// The guide answered its own requests and reported each step; the last report carries its results.
			lock (Server)
			{
				Assert.DoesNotContain(Server.Requests, r => answeredByTheGuide.Contains(r.Path));
				string[] steps = Server.Requests.Where(r => r.Path == "guideNew/process").Select(r => r.Form["step"] + "." + r.Form["subStep"]).ToArray();
				Assert.Equal(new[] { "1.1", "1.2", "1.3" }.Concat(Enumerable.Range(1, 15).Select(i => i + ".0")), steps);
				GameServer.Req last = Server.Requests.Last(r => r.Path == "guideNew/process");
				Assert.Equal("0_3_1", last.Form["build"]);
				Assert.Equal(Global.userData.money.ToString(), last.Form["money"]);
				Assert.Equal(0, p.Guide);
				Assert.Equal(Global.userData.money, p.Money);
				Assert.Equal(28, p.Tili);
				Assert.Equal(new[] { 0, 0, 1, 0, 0 }, p.Levels);
			}
			Assert.False(PlayerPrefs.HasKey("NewbieGuide.data2_" + p.Uid));
		}

		[Fact]
		public void AGuideLeftHalfwayGoesOnFromItsSavedStep()
		{
			if (Fresh()) return;
			GameServer.Player p;
			lock (Server) p = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
			// What the guide kept on the device when the player left it at step 14.
			PlayerPrefs.SetString("NewbieGuide.data2_" + p.Uid, "{\"money\":50000,\"tili\":19,\"star\":2,\"guide\":14,\"building\":[{\"lv\":0,\"st\":0},{\"lv\":1,\"st\":0},{\"lv\":1,\"st\":0},{\"lv\":0,\"st\":0},{\"lv\":0,\"st\":0}]}");
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			Assert.Equal(14, Global.userData.guide);
			Assert.Equal(50000, Global.userData.money);
			Spin(14);
			GuideFreeEnergy free = null;
			Assert.True(Run(() => (free = Find<GuideFreeEnergy>()) != null, 900), "no free energy");
			EngineHost.Click(free.transform.Find("Popup/Button").gameObject);
			Assert.True(Run(() => Global.userData.guide == 0, 300));
			lock (Server)
			{
				Assert.Equal(new[] { "14", "15" }, Server.Requests.Where(r => r.Path == "guideNew/process").Select(r => r.Form["step"]));
				Assert.Equal("0_2_1,0_3_1", Server.Requests.Last(r => r.Path == "guideNew/process").Form["build"]);
				Assert.Equal(0, p.Guide);
				Assert.Equal(55000, p.Money);
				Assert.Equal(new[] { 0, 1, 1, 0, 0 }, p.Levels);
			}
		}

		[Fact]
		public void ReportsReachTheServerAsTheGameSendsThem()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Menu("Shop");
			// The back key closes the shop and brings the menu back.
			Assert.True(Run(() => Sent("report/unity").Length == 1 && !UIMenu.isMoving));
			AndroidBtnBack.OnClick();
			Menu("Map");
			Assert.True(Run(() => Sent("report/unity").Length == 2));
			lock (Server)
			{
				GameServer.Req[] unity = Server.Requests.Where(r => r.Path == "report/unity").ToArray();
				Assert.Equal(new[] { "openPay", "usergold" }, unity.Select(r => r.Form["type"]));
				Assert.Equal("2", unity[0].Form["_Tab"]);
				Assert.Equal("map", unity[1].Form["subType"]);
				Assert.All(unity, r => Assert.Equal(p.Uid.ToString(), r.Form["_uid"]));
				GameServer.Req login = Server.Requests.Single(r => r.Path == "report/info");
				Assert.Equal("loginProgress", login.Form["type"]);
				Assert.Equal("StartLogin", login.Form["subType"]);
			}
		}
	}
}

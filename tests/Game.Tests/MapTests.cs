using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 7: the map and its gold mines.</summary>
	public class MapTests : World
	{
		// A player on the third island (where the mines open) with the pet the pet guide gave,
		// started until the map has its gold config and the player's mines.
		UIMap Map(Action<GameServer.Player> setup, bool facebook = false)
		{
			StartPlaying(x =>
			{
				x.Island = 3;
				x.Pets.Add(new GameServer.Pet { Id = 1 });
				x.Follow = 0;
				setup(x);
			}, facebook, true);
			UIMap map = Find<UIMap>();
			Assert.True(Run(() => map.configData != null && map.datas != null));
			return map;
		}

		static MapScroll Scroll(UIMap map)
		{
			return map.mapPanel.scrollView.GetComponent<MapScroll>();
		}

		// The player drags the map to an island (0 the first) and lets go.
		static void DragTo(UIMap map, int index)
		{
			MapScroll scroll = Scroll(map);
			ScrollRect rect = scroll.GetComponent<ScrollRect>();
			scroll.OnPointerDown(new PointerEventData(null));
			rect.horizontalNormalizedPosition = index / (float)Global.userData.maxIslandId;
			rect.velocity = Vector2.right;
			scroll.OnPointerUp(new PointerEventData(null));
		}

		// What an island on the map says it earns a day.
		static string Earning(int island)
		{
			return UnityEngine.Object.FindObjectsOfType<IslandItem>().Single(x => x.islandData != null && x.islandData.id == island).earnSpeed.text;
		}

		[Fact]
		public void TheFirstMinerIsFreeItsGoldIsCollectedAndTheNextIsBought()
		{
			if (Fresh()) return;
			GameServer.Player p = null;
			UIMap map = Map(x => (p = x).Money = 30000);
			Assert.Equal(1, Sent("cdn/config/gold.json").Length);
			Assert.Equal(new[] { 10000, 20000, 30000, 40000, 50000 }, Enumerable.Range(0, 5).Select(l => map.configData.upDatas[0, l]));
			Menu("Map");
			MapScroll scroll = Scroll(map);
			// The first time, the map's guide scrolls to the first island and offers its miners' hut.
			Assert.True(Run(() => scroll.xmj.gameObject.activeInHierarchy && scroll.xmj.transform.parent == scroll.content.GetChild(0)));
			Assert.Equal(45000, map.curGold);
			EngineHost.Click(scroll.xmj.transform.GetChild(0).gameObject);
			Assert.True(map.kgl.gameObject.activeInHierarchy);
			Assert.Equal("Free", map.kgl.kuanggongs[0].comps[2].GetComponent<Text>().text);
			Assert.Equal("20,000", map.kgl.kuanggongs[1].comps[2].GetComponent<Text>().text);
			EngineHost.Click(map.kgl.kuanggongs[0].gameObject);
			Assert.True(Run(() => map.datas[0].level == 1 && map.total == 1000));
			Assert.Equal(KuanggongState.Own, map.kgl.kuanggongs[0].State);
			Assert.Equal(KuanggongState.Show, map.kgl.kuanggongs[1].State);
			lock (Server) Assert.Equal((1, 30000L), (p.Mines[1], p.Money));
			// The miner jumps onto the island, then its star reaches the counter.
			Assert.True(Run(() => Global.userData.stars == 51));
			Assert.Equal("1,000/day", Earning(1));
			// The guide's first claim empties the full purse.
			EngineHost.Click(map.claim);
			Assert.True(Run(() => Global.userData.money == 75000));
			lock (Server) Assert.Equal((75000L, 1), (p.Money, p.MineFirst));
			Assert.True(Run(() => map.curGold < 100));
			EngineHost.Click(map.kgl.kuanggongs[1].gameObject);
			Assert.True(Run(() => map.datas[0].level == 2 && Global.userData.money == 55000));
			lock (Server) Assert.Equal((2, 55000L, 52), (p.Mines[1], p.Money, p.Star));
			Assert.Equal(3000, map.total);
			Assert.Equal("3,000/day", Earning(1));
			Unlock purse = map.ui.GetComponent<MapMisc>().panelUnlock;
			Assert.Equal(("3,000/day", "45,000"), (purse.total.text, purse.maxGold.text));
		}

		// Whether an island's miners on the map sleep, as they do while the purse is full.
		static bool Asleep(int island)
		{
			IslandItem item = UnityEngine.Object.FindObjectsOfType<IslandItem>().Single(x => x.islandData != null && x.islandData.id == island);
			return item.dao.GetComponentsInChildren<Animator>().First(x => x.gameObject.activeInHierarchy).GetBool("isSleep");
		}

		[Fact]
		public void MinersWakeOnAClaimAfterTheMapIsOpenedAgain()
		{
			if (Fresh()) return;
			UIMap map = Map(x => { x.Mines[2] = 1; x.MineFirst = 1; x.MineGold = 10000000; });
			Menu("Map");
			Assert.True(Run(() => UnityEngine.Object.FindObjectsOfType<IslandItem>().Any(x => x.islandData?.id == 2) && map.maxGold > 0 && map.curGold >= map.maxGold));
			Assert.True(Asleep(2));
			AndroidBtnBack.OnClick();
			Assert.True(Run(() => !map.purse_Mod.activeInHierarchy));
			Menu("Map");
			Assert.True(Run(() => map.claim.activeInHierarchy && map.claim.GetComponent<Button>().interactable));
			EngineHost.Click(map.claim);
			Assert.True(Run(() => map.curGold < 100));
			Assert.True(Run(() => !Asleep(2)));
		}

		[Fact]
		public void FriendsShowOnTheirIslandAndWhatThePlayerCannotPayIsNotSent()
		{
			if (Fresh()) return;
			UIMap map = Map(x => { x.Money = 5000; x.Payer = true; x.Mines[1] = 1; x.MineFirst = 1; }, true);
			Menu("Map");
			MapScroll scroll = Scroll(map);
			// The map opens on the player's island.
			var friends = typeof(MapScroll).GetField("friends", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			Assert.True(Run(() => friends.GetValue(scroll) != null && scroll.here.transform.parent != scroll.transform));
			Assert.Same(scroll.content.GetChild(2), scroll.here.transform.parent);
			Assert.False(scroll.xmj.gameObject.activeSelf);
			// Ann and Dee are on the first island.
			DragTo(map, 0);
			Assert.True(Run(() => scroll.checkFriend.gameObject.activeInHierarchy));
			Assert.True(scroll.xmj.gameObject.activeInHierarchy);
			Assert.True(Run(() => scroll.checkFriend.GetComponentsInChildren<ImgUtils>().Length == 1));
			EngineHost.Click(scroll.checkFriend.transform.Find("Spread").gameObject);
			string[] heads;
			lock (Server) heads = Server.Players.Values.Where(x => x.Island == 1 && x.Bot).Select(x => Server.BaseUrl + "pic/" + x.Uid + ".png").ToArray();
			Assert.Equal(heads.OrderBy(x => x), scroll.checkFriend.GetComponentsInChildren<ImgUtils>().Select(x => x.url).OrderBy(x => x));
			// The second miner costs 20,000: the hut shows it out of reach and a click offers coins.
			Assert.True(scroll.xmj.transform.Find("Levels/2").GetComponent<Image>().enabled);
			Assert.False(scroll.xmj.transform.Find("Levels/222").GetComponent<Image>().enabled);
			EngineHost.Click(scroll.xmj.transform.GetChild(0).gameObject);
			EngineHost.Click(map.kgl.kuanggongs[1].gameObject);
			Assert.True(UIQuickPayment.isActive);
			// An empty purse is not collected.
			EngineHost.Click(map.claim);
			Run(() => false, 30);
			Assert.Equal(0, Sent("usergold/levelUp").Length + Sent("usergold/getGold").Length);
		}

		[Fact]
		public void FinishedIslandsAndAFriendsIslandAreVisited()
		{
			if (Fresh()) return;
			UIMap map = Map(x => { x.Mines[1] = 1; x.MineFirst = 1; });
			Menu("Map");
			MapScroll scroll = Scroll(map);
			Assert.True(Run(() => scroll.here.transform.parent != scroll.transform));
			Assert.False(scroll.checkSelfBtn.gameObject.activeSelf);
			// A tap that doesn't drag leaves the map on the player's island.
			ScrollRect rect = scroll.GetComponent<ScrollRect>();
			float at = rect.horizontalNormalizedPosition;
			scroll.OnPointerDown(new PointerEventData(null));
			rect.velocity = Vector2.zero;
			scroll.OnPointerUp(new PointerEventData(null));
			Run(() => false, 60);
			Assert.Equal(at, rect.horizontalNormalizedPosition);
			DragTo(map, 0);
			Assert.True(Run(() => scroll.checkSelfBtn.gameObject.activeInHierarchy));
			EngineHost.Click(scroll.checkSelfBtn.gameObject);
			Island island = Global.friendIsland;
			Assert.True(Run(() => Global.camera.status == CameraStatus.FriendIsland && island.data?.islandId == 1 && island.visible));
			Assert.Equal(new[] { 5, 5, 5, 5, 5 }, island.data.buildings);
			SelfIslandPanel panel = Find<SelfIslandPanel>();
			Assert.Equal(("Island 1", "Tester", "51"), (panel.islandName.text, panel.nick.text, panel.level.text));
			Assert.False(panel.lastButton.gameObject.activeSelf);
			EngineHost.Click(panel.nextButton.gameObject);
			Assert.True(Run(() => island.data?.islandId == 2 && island.visible));
			Assert.Equal("Island 2", panel.islandName.text);
			Assert.False(panel.nextButton.gameObject.activeSelf);
			EngineHost.Click(panel.closeButton.gameObject);
			Assert.True(Run(() => Global.camera.status == CameraStatus.Play && island.data == null));
			// A friend's island, as the leaderboard's button asks for it.
			GameServer.Player bot;
			lock (Server) bot = Server.Players.Values.First(x => x.Bot && x.Island == 2);
			EventCenter.Invoke("ToFriendIsland", bot.Uid);
			Assert.True(Run(() => island.data?.uid == bot.Uid && island.visible));
			Assert.Equal((bot.Island, bot.Name), (island.data.islandId, island.data.nick));
			Assert.Equal(bot.Levels, island.data.buildings);
			lock (Server) Assert.Equal(bot.Uid.ToString(), Server.Requests.Single(r => r.Path == "userplanet/get").Form["puid"]);
			// An island the server doesn't know is refused: the player is told and none shows.
			EventCenter.Invoke("ToFriendIsland", 999999);
			Assert.True(Run(() => Tip() == Language.GetText("Common.badNetworks") && !island.visible));
			Assert.NotEqual(999999, island.data?.uid);
		}
	}
}

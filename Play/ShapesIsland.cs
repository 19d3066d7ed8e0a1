// What the island area's prefabs and scenes hold beyond their scripts' fields: the build panel's
// cells, the map's children, the friend island.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		// The build panel: a popup with five buildings of five levels, each level an image button
		// (drawn as a sketch until built) that tells the panel its name, a list cell and a price
		// text; the head button opens and closes it, its icon animates.
		static readonly int islandBuild = Shape("UI/UI_Build", go =>
		{
			go.GetComponent<ObjectCache>().objects = new Object[] { new Material { name = "BuildingSketch" } };
			Placeholders.Child(go.transform, "Container/Content", typeof(Popup));
			Calls(Placeholders.Child(go.transform, "Container/Button"), go.GetComponent<UIIslandUpgrade>().Toggle);
			Placeholders.Child(go.transform, "Container/Button/Container/Icon", typeof(Animator));
			for (int l = 1; l <= 5; l++)
			{
				for (int j = 1; j <= 5; j++)
				{
					string cell = l + "/" + j;
					Tells(Placeholders.Child(go.transform, "Container/Content/Images/" + cell), "upgradeEvt");
					Placeholders.Child(go.transform, "Container/Content/Images/" + cell + "/i", typeof(Image), typeof(ItemImageManager));
					Placeholders.Child(go.transform, "Container/Content/List-container/" + cell, typeof(Image), typeof(UIImageManager)).GetComponent<UIImageManager>().attr = "finished";
					Placeholders.Child(go.transform, "Container/Content/Prices/" + cell, typeof(Text), typeof(UITextManager)).GetComponent<UITextManager>().attr = "price";
				}
			}
		});
		// The star that flies to the counter (child 0) and its burst (child 1).
		static readonly int islandBuildStar = Shape("UI/BuildStarPanel", go =>
		{
			Placeholders.Child(go.transform, "Star");
			Placeholders.Child(go.transform, "Effect");
		});
		// Each repair button is a button.
		static readonly int islandRepair = Shape("UI/RepairPanel", go =>
		{
			foreach (RepairButton b in go.GetComponent<RepairPanel>().buttons) b.gameObject.AddComponent<Button>();
		});
		// The find-new-island panel's own two title lines.
		static readonly int islandFound = Shape("UI/FindNewIslandPanel", go =>
		{
			FindNewIslandPanel f = go.GetComponent<FindNewIslandPanel>();
			f.title1 = Placeholders.Child(go.transform, "Title1", typeof(PlumpText)).GetComponent<PlumpText>();
			f.title2 = Placeholders.Child(go.transform, "Title2", typeof(PlumpText)).GetComponent<PlumpText>();
		});
		// The passage's title fades in with the new island's name.
		static readonly int islandPassage = Shape("UI/IslandTranstionPanel", go =>
		{
			Placeholders.Child(go.transform, "Title", typeof(CanvasGroup));
			Placeholders.Child(go.transform, "Title/Text", typeof(PlumpText));
		});
		// The new island's energy prize rises from the treasure with its animation.
		static readonly int islandPrize = Shape("Wheel/Wheel", go => Placeholders.Child(go.GetComponent<Wheel>().wheelEffect.transform, "Energy/Energy", typeof(Animation)));
		// The map canvas (640 wide): the scroll of islands with its miners' hut, the row of five
		// miners that the player taps, the hook, the markers and the friends' heads; the purse panel
		// with its claim button, the lock panel; the effects it copies, the star that flies to the
		// counter.
		static readonly int islandMap = Shape("Map/MapCanvas", go =>
		{
			Transform root = go.transform;
			while (root.childCount > 0) Object.DestroyImmediate(root.GetChild(0).gameObject);
			((RectTransform)root).sizeDelta = new Vector2(640, 1136);
			go.AddComponent<Canvas>();
			go.AddComponent<GraphicRaycaster>();
			UIMap m = go.GetComponent<UIMap>();

			m.mapPanel = IslandScript<MapPanel>(IslandNode(root, "MapPanel"));
			m.mapPanel.gameObject.SetActive(false);
			m.mapPanel.uiMap = m;
			m.mapPanel.background = (RectTransform)IslandNode(root, "MapPanel/Background").transform;
			GameObject scroll = IslandNode(root, "MapPanel/Background/Scroll");
			ScrollRect rect = scroll.AddComponent<ScrollRect>();
			rect.viewport = (RectTransform)IslandNode(scroll.transform, "Viewport").transform;
			// The islands are laid from the viewport's left edge, 360 wide each.
			rect.viewport.sizeDelta = new Vector2(640, 600);
			rect.viewport.pivot = new Vector2(0, 0.5f);
			rect.viewport.gameObject.AddComponent<RectMask2D>();
			rect.content = (RectTransform)IslandNode(scroll.transform, "Viewport/Content").transform;
			rect.content.sizeDelta = new Vector2(11 * 360, 600);
			rect.content.pivot = new Vector2(0, 0.5f);
			rect.content.gameObject.AddComponent<HorizontalLayoutGroup>();
			m.mapPanel.scrollView = (RectTransform)scroll.transform;
			m.mapPanel.virtualList = IslandScript<VirtualList>(scroll);
			MapScroll ms = IslandScript<MapScroll>(scroll);
			ms.mapPanel = m.mapPanel;
			ms.content = rect.content;
			ms.xmj = IslandScript<Xiaomujia>(IslandNode(scroll.transform, "Hut"));
			IslandNode(ms.xmj.transform, "Add").AddComponent<Button>();
			for (int i = 1; i <= 5; i++)
			{
				foreach (string key in new[] { i.ToString(), (i * 11).ToString(), (i * 111).ToString() })
				{
					GameObject level = IslandNode(ms.xmj.transform, "Levels/" + key);
					level.AddComponent<Image>();
					typeof(MapImgVisible).GetField("key", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(IslandScript<MapImgVisible>(level), key);
				}
			}
			m.kgl = ms.kgl = IslandScript<KuanggongLevel>(IslandNode(scroll.transform, "Miners"));
			ms.kgl.kuanggongs = new Kuanggong[5];
			for (int i = 0; i < 5; i++)
			{
				GameObject k = IslandNode(ms.kgl.transform, "Miner" + i);
				k.AddComponent<Image>();
				Kuanggong miner = ms.kgl.kuanggongs[i] = IslandScript<Kuanggong>(k);
				Calls(k, miner.OnPointerClick);
				miner.comps = new GameObject[5];
				for (int c = 0; c < 5; c++) miner.comps[c] = IslandNode(k.transform, "Part" + c);
				miner.comps[2].AddComponent<Text>();
				IslandNode(miner.comps[2].transform, "Daily").AddComponent<Text>();
			}
			ms.hook = IslandNode(scroll.transform, "Hook");
			ms.here = IslandNode(scroll.transform, "Here");
			GameObject self = IslandNode(scroll.transform, "CheckSelf");
			self.AddComponent<Button>();
			ms.checkSelfBtn = IslandScript<MapCheckSelfBtn>(self);
			ms.checkFriend = IslandScript<MapCheckFriend>(IslandNode(scroll.transform, "CheckFriend"));
			IslandNode(ms.checkFriend.transform, "Spread").AddComponent<Button>();

			GameObject ui = IslandNode(root, "UI");
			m.ui = (RectTransform)ui.transform;
			IslandScript<Popup>(ui);
			MapMisc misc = IslandScript<MapMisc>(ui);
			misc.uiMap = m;
			misc.panelLock = IslandScript<Lock>(IslandNode(ui.transform, "Lock"));
			IslandNode(ui.transform, "Lock/Unlock").AddComponent<Button>();
			misc.panelLock.gameObject.SetActive(false);
			misc.panelUnlock = IslandScript<Unlock>(IslandNode(ui.transform, "Unlock"));
			misc.panelUnlock.gameObject.SetActive(false);
			misc.panelUnlock.uiMap = m;
			GameObject board = IslandNode(ui.transform, "Unlock/Board");
			GameObject bar = IslandNode(board.transform, "Schedule");
			bar.AddComponent<Image>();
			misc.panelUnlock.schedule = IslandScript<MiningSchedule>(bar);
			misc.panelUnlock.schedule.txtAccumulate = IslandNode(board.transform, "Gold").AddComponent<Text>();
			misc.panelUnlock.total = IslandNode(board.transform, "Total").AddComponent<Text>();
			misc.panelUnlock.maxGold = IslandNode(board.transform, "MaxGold").AddComponent<Text>();
			m.claim = IslandNode(board.transform, "Claim");
			m.claim.AddComponent<Button>();
			IslandNode(m.claim.transform, "Text");
			IslandNode(m.claim.transform, "Sprite").AddComponent<Image>();
			IslandScript<MapClaim>(m.claim).uiMap = m;

			m.loading = IslandNode(root, "Loading");
			m.upGrade = IslandNode(root, "UpGrade");
			m.buy = IslandNode(root, "Buy");
			m.coinClaim = IslandNode(root, "CoinClaim");
			m.coinClaim.AddComponent<ParticleSystem>();
			m.jinBi_JianShe = IslandNode(root, "Digging");
			m.jinBi_JianShe.AddComponent<ParticleSystem>();
			IslandNode(m.jinBi_JianShe.transform, "Coins");
			IslandNode(m.jinBi_JianShe.transform, "CoinBoard").AddComponent<Animator>();
			m.purse_Mod = IslandNode(root, "Purse");
			IslandNode(m.purse_Mod.transform, "Bag");
			GameObject star = IslandNode(root, "Star");
			IslandNode(star.transform, "Effect");
			IslandNode(star.transform, "Image");
			IslandScript<UIMapStar>(star);
		});

		// An island on the map: its name, its daily gold, its picture with five miners.
		static readonly int islandMapItem = Shape("Map/IslandItem", go =>
		{
			go.AddComponent<LayoutElement>();
			IslandShow dao = go.GetComponent<IslandItem>().dao;
			Object.DestroyImmediate(dao.GetComponent<Animator>());
			IslandNode(dao.transform, "Image").AddComponent<Image>();
			for (int i = 0; i < 5; i++) IslandNode(dao.transform, "Image/Miner" + i + "/Shadow").transform.parent.gameObject.AddComponent<Animator>();
		});

		// The map's guide hand and the highlight it cuts out.
		static readonly int islandMapGuide = Shape("Map/MapGuide", go => go.GetComponent<MapGuide>().mask.clickArea.gameObject.AddComponent<Image>());

		// A friend's head on the map.
		static readonly int islandMapHead = Shape("Map/MapHead", go =>
		{
			go.AddComponent<Image>();
			IslandScript<ImgUtils>(go).attr = "fbpic";
		});

		// The island that shows a friend's or one of the player's finished islands.
		static readonly int islandFriend = Shape("Scene1", go => Placeholders.Make<FriendIsland>("FriendIsland", null, null, typeof(Island)));
		// The panel over a finished island: the player, the island's name, arrows to the others.
		static readonly int islandSelfPanel = Shape("UI/SelfIslandPanel", go => Placeholders.Child(go.transform, "Popup", typeof(Popup)));

		// The star counter the stars fly to.
		static readonly int islandStarCounter = Shape("UI/UI_Main", go => Placeholders.Child(go.transform, "Right/Star"));
		// The building level-up effect plays its scaffold animation.
		static readonly int islandLevelUp = Shape("Island/BuildingLevelUp", go => Placeholders.Child(go.transform, "Scaffold", typeof(Animation)));

		static GameObject IslandNode(Transform root, string path) { return Placeholders.Child(root, path); }

		// A script added as loading the prefab gives it (its own fields are set by the caller).
		static T IslandScript<T>(GameObject go) where T : Component
		{
			T c = go.AddComponent<T>();
			EngineHost.AsLoaded(c);
			return c;
		}
	}
}

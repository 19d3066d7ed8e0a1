// The engine's part of the start: the scenes' root objects and the prefabs, each the game's real
// scripts with blank placeholder children (Placeholders). Scenes and prefabs themselves are engine
// assets and are not written.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
	public static partial class Scenes
	{
		static Dictionary<string, Action<GameObject>> shapes;

		/// <summary>What a prefab (its path under Prefabs/) or a scene ("Scene0", "Scene1": a root
		/// object that holds the scene's extra roots) holds beyond its scripts' fields: children
		/// that the scripts find by path, and the like. Each job area keeps its shapes in its own file.</summary>
		static int Shape(string path, Action<GameObject> shape)
		{
			shapes = shapes ?? new Dictionary<string, Action<GameObject>>();
			shapes[path] = shapes.TryGetValue(path, out Action<GameObject> before) ? before + shape : shape;
			return 0;
		}

		static void Shaped(string path, GameObject go)
		{
			if (shapes != null && shapes.TryGetValue(path, out Action<GameObject> shape)) shape(go);
		}

		/// <summary>The object (or a component's object) as a button whose click calls this, the
		/// listener a prefab's button holds.</summary>
		static void Calls(object o, UnityAction call)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			(go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddPersistentListener(call);
		}

		/// <summary>Each prefab the scripts load, with the scripts it holds (none: a blank placeholder).</summary>
		const string PrefabTable = @"
Common/BuyMoney Common/FPSDisplay Common/GameAssets=GameAssets Common/LanguageSelector Common/Logger=Logger Common/RewardMoney
Island/AttackCannon Island/AttackFlame Island/AttackShell=Shell Island/BuildingBomb Island/BuildingDamage
Island/BuildingLevelUp=BuildingLevelUp Island/CannonBomb Island/CoinEffect Island/Confetti Island/DefendBomb Island/Dolphin=Dolphin
Island/FireWorks Island/IslandButtonDisappear Island/IslandHideEffect Island/Splash=Splash Island/StealMoney=StealMoney
Island/Treasure=Treasure Island/UserBeStole
Login/FacebookButtons=FacebookButtons Login/LineButtons=LineButtons Login/Logo_BingleLand Login/Logo_SmashIsLand Login/TencentButtons=TencentButtons
Map/IslandItem=IslandItem Map/MapCanvas=UIMap Map/MapGuide=MapGuide Map/MapHead
NewbieGuide/ChangeNickPanel=ChangeNickPanel NewbieGuide/GuideFreeEnergy=GuideFreeEnergy NewbieGuide/NewbieGuide=NewbieGuide
NewbieGuide/PetEffect NewbieGuide/PetEgg NewbieGuide/PetEggEffect NewbieGuide/PetEggHatchEffect NewbieGuide/PetGuide=PetGuide
Pet/Cat=PetTrigger,PetInteractTrigger Pet/PetEating Pet/PetInteraction Pet/Pet_Dao Pet/ShowPetEffect Pet/buyFish
UI/AboutPanel=AboutPanel UI/ActButton=ActButton UI/ActivityCenter=ActivityCenter UI/AnotherSavePanel=AnotherSavePanel
UI/AttackIslandLoading=IslandLoading UI/AttackSelect=AttackSelect UI/AttackTargetListItem=AttackTargetListItem
UI/AttackTargetPanel=AttackTargetPanel UI/AttackTargetUser=AttackTargetUser UI/BadGuysItem=BadGuysItem UI/BadGuysPanel=BadGuysPanel
UI/BonusExchangePanel=BonusExchangePanel UI/BuildStarPanel=BuildStar UI/CashKingPanel=CashKingPanel,StealSelect UI/ConfirmPanel=ConfirmPanel,Popup
UI/ConnectFBReward=ConnectFBReward UI/ExceedFriend=ExceedFriend UI/FbRemind=FbRemind UI/FeedbackAdminListItem=FeedbackListItem
UI/FeedbackPanel=FeedbackPanel UI/FeedbackUserListItem=FeedbackListItem UI/FindNewIslandPanel=FindNewIslandPanel,Popup UI/HelpListItem=HelpListItem
UI/HelpPanel=HelpPanel UI/Horn=Horn UI/IslandTranstionPanel=IslandTranstionPanel UI/LeaderboardItem=LeaderboardListItem
UI/LeaderboardPanel=LeaderboardPanel UI/PayTypeBtn=PayTypeBtn UI/RepairPanel=RepairPanel UI/SelfIslandPanel=SelfIslandPanel
UI/SettingsPanel=SettingsPanel UI/StealIslandLoading=StealIslandLoading UI/StealSelect=StealSelect,StealUserPanel
UI/StealUserPanel=StealUserPanel UI/TopTip=TopTip UI/TopTipCanvas UI/UIRatePanel=UIRatePanel UI/UI_ActivityInvite=InviteActivities
UI/UI_ActivityInviteItem=InviteActivityItem UI/UI_Badman=UIBadman UI/UI_BadmanItem=BadmanListItem UI/UI_Build=UIIslandUpgrade,ObjectCache,CanvasLayout
UI/UI_DailyBonus=UIDailyBonus UI/UI_DailyBonusItem=UIDailyBonusItem UI/UI_FB_Connect_Item=UIGroupAppear
UI/UI_FB_Reward_Item=UIGroupAppear UI/UI_FB_allInvite_Item=UIGroupAppear UI/UI_FirstPay=UIFirstPay UI/UI_FreeSpins=UIFreeSpins,Popup
UI/UI_FreeSpins_Boom=UIFreeSpinsBoom UI/UI_FreeSpins_Item=UIFreeSpinsItem UI/UI_Friends=UIFriends
UI/UI_Inform=UIInform UI/UI_Main=UIMain,ObjectCache,CanvasLayout UI/UI_Menu=UIMenu UI/UI_Message=UIMessage,ObjectCache
UI/UI_Message_Item=UIMessageItem UI/UI_Online=UIOnline UI/UI_OnlineDes=UIOnlineDes UI/UI_OnlineItem=UIOnlineItem
UI/UI_OnlineReward=UIOnlineReward UI/UI_Pet=UIPet UI/UI_PetQuickPayment=UIPetQuickPayment UI/UI_PetTip=UIPetTip
UI/UI_Profile=UIProfile UI/UI_PushReward=UIPushReward UI/UI_QuickPayment=UIQuickPayment UI/UI_Quit=UIQuit
UI/UI_SMS=UISMS UI/UI_Shop=UIShop,ObjectCache UI/UI_ShopListItem=UIShopListItem UI/UI_ShopListProp=UIShopListItem UI/UI_ToPlay=UIToPlay
UI/UI_Verification=UIVerification UI/UI_WantedError=UIWantedError,Popup UI/UI_Wanted_Buy=UIWantedBuy
UI/UI_Wanted_ConnectFB=UIWantedConnectFB UI/UI_Wanted_Share=UIWantedShare UI/UI_Wanted_Use=UIWantedUse UI/Update=UpdatePanel
UI/VirtualListItem=VirtualListItem Wanted/buyWanted Wheel/Wheel=Wheel";

		static readonly System.Reflection.Assembly game = typeof(GameController).Assembly;

		/// <summary>Sets the data folders, registers the prefabs and scene 1, and loads scene 0.
		/// QQ and WX sign-in are the Tencent build's buttons.</summary>
		public static void Start(string data, string login)
		{
			EngineHost.Reset(data, AppContext.BaseDirectory);
			if (login == "qq" || login == "wx") Global.platform = Platform.Tencent;
			foreach (string entry in PrefabTable.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split('=');
				Type[] types = parts.Length == 1 ? new Type[0] : parts[1].Split(',').Select(n => game.GetType(n, true)).ToArray();
				EngineHost.RegisterPrefab("Prefabs/" + parts[0], Placeholders.Prefab(parts[0].Substring(parts[0].IndexOf('/') + 1), types, go => Shaped(parts[0], go)));
			}
			EngineHost.RegisterScene(0, Scene0);
			EngineHost.RegisterScene(1, Scene1);
			Scene0();
		}

		/// <summary>The first scene: the game controller and the login screen.</summary>
		public static void Scene0()
		{
			Placeholders.Make<Reporter>("Reporter", null, null, typeof(ReporterGUI));
			Placeholders.Make<GameController>("GameController");
			Placeholders.Make<EventSystem>("EventSystem");
			Canvas canvas = Placeholders.Make<Canvas>("Canvas", null, null, typeof(CanvasScaler));
			Placeholders.Make<LoginController>("LoginController", canvas.transform, login =>
			{
				Placeholders.With<LoadingProgress>(login.loadingPanel);
				Placeholders.With<LoginButtons>(login.loginButtons);
			});
			Shaped("Scene0", null);
		}

		/// <summary>The game scene: camera, canvas and the islands.</summary>
		public static void Scene1()
		{
			Placeholders.Make<GameCamera>("Main Camera", null, c => c.tag = "MainCamera", typeof(Camera), typeof(Shaker), typeof(CameraClips));
			Placeholders.Make<EventSystem>("EventSystem");
			Placeholders.Make<GameCanvas>("GameCanvas", null, null, typeof(Canvas), typeof(CanvasScaler));
			Placeholders.Make<IslandController>("SelfIsland", null, null, typeof(Island));
			Placeholders.Make<AttackController>("AttackIsland", null, null, typeof(Island));
			// The three islands a steal offers are the steal's own.
			Placeholders.Make<StealController>("StealIslands", null, s => s.islands = Enumerable.Range(0, 3)
				.Select(i => Placeholders.Child(s.transform, "Island" + i, typeof(Island)).GetComponent<Island>()).ToArray());
			Placeholders.Make<PetIsland>("PetIsland");
			Placeholders.Make<GameLoading>("GameLoading");
			Shaped("Scene1", null);
		}

		/// <summary>Presses the sign-in button that --login names, once it is shown, as the player would.</summary>
		public static void Press(string login)
		{
			if (login == null) return;
			if (pressed == "guest")
			{
				// The guest button first offers Facebook; the player declines.
				FbRemind remind = UnityEngine.Object.FindObjectOfType<FbRemind>();
				AnotherSavePanel save = UnityEngine.Object.FindObjectOfType<AnotherSavePanel>();
				Button no = remind != null ? remind.cancelButton : save?.cancelButton;
				if (no != null && no.gameObject.activeInHierarchy) EngineHost.Click(no.gameObject);
			}
			if (pressed == login) return;
			FacebookButtons fb = UnityEngine.Object.FindObjectOfType<FacebookButtons>();
			TencentButtons tencent = UnityEngine.Object.FindObjectOfType<TencentButtons>();
			Button button = login == "guest" ? fb?.guestButton : login == "facebook" ? fb?.facebookButton
				: login == "qq" ? tencent?.QQButton : login == "wx" ? tencent?.WXButton : null;
			if (button == null || !button.gameObject.activeInHierarchy) return;
			pressed = login;
			EngineHost.Click(button.gameObject);
		}
		static string pressed;
	}
}

/// <summary>
/// Names each sound file once: every constant's value is the constant's own name plus ".mp3", and
/// List gathers all of them in the order they are declared. A sound's place in List is what ties it
/// to a player when List is passed to AndroidNativeMedia.Initialize, since that method adds one
/// player per array entry, in order, and pause, resume, play, stop, setVolume and getDuration take
/// that position as their id. Inserting or reordering entries in List therefore moves the id of
/// every sound after the change.
/// </summary>
public static class AudioNames {
	/// <summary>
	/// First in List, so index 0 when List drives Initialize, which opens it as
	/// "Audio/AttackBoom.mp3" from the app assets, or as "assets/Audio/AttackBoom.mp3" inside an
	/// expansion file.
	/// </summary>
	public const string AttackBoom = "AttackBoom.mp3";
	public const string AttackCannonRotate = "AttackCannonRotate.mp3";
	public const string AttackCannonShoot = "AttackCannonShoot.mp3";
	public const string AttackCannonWhistle = "AttackCannonWhistle.mp3";
	public const string AttackReturn = "AttackReturn.mp3";
	public const string AttackShieldCrack = "AttackShieldCrack.mp3";
	public const string AttackSparkBlowOut = "AttackSparkBlowOut.mp3";
	/// <summary>
	/// The name does not make the sound repeat; looping is chosen by the loop argument of
	/// AndroidNativeMedia.play or by the loop flag of AudioParms.
	/// </summary>
	public const string AttackSparkLoop = "AttackSparkLoop.mp3";
	public const string AvatarShow = "AvatarShow.mp3";
	/// <summary>
	/// Index 9 in List: the eight Attack entries take 0 to 7 and AvatarShow takes 8.
	/// </summary>
	public const string BackgroundMusic = "BackgroundMusic.mp3";
	public const string BadgeEffect = "BadgeEffect.mp3";
	public const string Badnews = "Badnews.mp3";
	public const string ButtonDown = "ButtonDown.mp3";
	public const string ButtonUp = "ButtonUp.mp3";
	public const string BuyBuilding = "BuyBuilding.mp3";
	public const string BuyKG = "BuyKG.mp3";
	public const string CashKingBarChange = "CashKingBarChange.mp3";
	public const string ChestOut = "ChestOut.mp3";
	public const string ClickList = "ClickList.mp3";
	public const string Confetti = "Confetti.mp3";
	/// <summary>
	/// Declaration order, and so List order, is alphabetical without regard to case, which is why
	/// cong sits between Confetti and DailyCoinsDrop; the value keeps the lowercase first letter,
	/// and any lookup by this string uses that exact spelling.
	/// </summary>
	public const string cong = "cong.mp3";
	public const string DailyCoinsDrop = "DailyCoinsDrop.mp3";
	public const string Digging = "Digging.mp3";
	public const string EditPanelShow = "EditPanelShow.mp3";
	public const string ExceedFriends = "ExceedFriends.mp3";
	public const string Fireworks = "Fireworks.mp3";
	public const string FlyToOtherIsland = "FlyToOtherIsland.mp3";
	public const string FoundCashKing = "FoundCashKing.mp3";
	public const string Goodnews = "Goodnews.mp3";
	public const string GuideDialogShow = "GuideDialogShow.mp3";
	public const string InsetBoard = "InsetBoard.mp3";
	public const string IslandButtonHide = "IslandButtonHide.mp3";
	public const string IslandButtonShow = "IslandButtonShow.mp3";
	public const string IslandDown = "IslandDown.mp3";
	public const string IslandUp = "IslandUp.mp3";
	public const string MapGoldCollect = "MapGoldCollect.mp3";
	public const string MapLocked = "MapLocked.mp3";
	/// <summary>
	/// Meau is used as written; the value carries the same spelling, so changing only the value or
	/// only the file name would leave the two unmatched.
	/// </summary>
	public const string Meau = "Meau.mp3";
	public const string NewIslandChestOpen = "NewIslandChestOpen.mp3";
	public const string NewIslandCloseMap = "NewIslandCloseMap.mp3";
	public const string NewIslandLowerMap = "NewIslandLowerMap.mp3";
	public const string NewIslandOpenMap = "NewIslandOpenMap.mp3";
	public const string NewIslandSail = "NewIslandSail.mp3";
	public const string NotEnoughCash = "NotEnoughCash.mp3";
	public const string olTime = "olTime.mp3";
	public const string OpenChest = "OpenChest.mp3";
	public const string PanelHide = "PanelHide.mp3";
	public const string PanelShow = "PanelShow.mp3";
	public const string PaytableZoom = "PaytableZoom.mp3";
	public const string petEnergyGrow = "petEnergyGrow.mp3";
	public const string petFeed = "petFeed.mp3";
	public const string PetHatch = "PetHatch.mp3";
	public const string petInteract = "petInteract.mp3";
	public const string PremiumCash = "PremiumCash.mp3";
	public const string PremiumSpins = "PremiumSpins.mp3";
	public const string ScrollClose = "ScrollClose.mp3";
	public const string ScrollOpen = "ScrollOpen.mp3";
	/// <summary>
	/// ShiledGainFail and ShiledGainSucces keep these exact spellings in both constant and value,
	/// and they must match the file names as they stand.
	/// </summary>
	public const string ShiledGainFail = "ShiledGainFail.mp3";
	public const string ShiledGainSucces = "ShiledGainSucces.mp3";
	public const string ShopBuild = "ShopBuild.mp3";
	public const string ShopItemBuildStar = "ShopItemBuildStar.mp3";
	public const string ShopItemBuy = "ShopItemBuy.mp3";
	public const string SlotCoinsDrop = "SlotCoinsDrop.mp3";
	public const string Snore = "Snore.mp3";
	public const string SpinBarFill = "SpinBarFill.mp3";
	/// <summary>
	/// The digit and letter suffixes are part of the file names, so SpinEnd1a and SpinEnd2b are
	/// unrelated entries, each with its own position in List.
	/// </summary>
	public const string SpinEnd1a = "SpinEnd1a.mp3";
	public const string SpinEnd2b = "SpinEnd2b.mp3";
	public const string SpinEnd3a = "SpinEnd3a.mp3";
	public const string SpinEnd4b = "SpinEnd4b.mp3";
	public const string SpinEnd5b = "SpinEnd5b.mp3";
	public const string StarAppear = "StarAppear.mp3";
	public const string StarGain = "StarGain.mp3";
	public const string StealCashBounce = "StealCashBounce.mp3";
	public const string StealIslandZoom = "StealIslandZoom.mp3";
	public const string StealTrumpetsBroken = "StealTrumpetsBroken.mp3";
	public const string StealTrumpetsPositive = "StealTrumpetsPositive.mp3";
	public const string TiliAugment = "TiliAugment.mp3";
	public const string TopMenuHide = "TopMenuHide.mp3";
	public const string TopMenuShow = "TopMenuShow.mp3";
	public const string TopPanelHide = "TopPanelHide.mp3";
	public const string TopPanelShow = "TopPanelShow.mp3";
	public const string Transition = "Transition.mp3";
	public const string UIClick = "UIClick.mp3";
	public const string UnderAttack = "UnderAttack.mp3";
	public const string UnderStole = "UnderStole.mp3";
	/// <summary>
	/// Each numbered UpgradeBuildDone entry is a separate file with its own index; nothing here
	/// picks one by number, so a caller building a name from the number must produce the exact
	/// value, for example "UpgradeBuildDone3.mp3".
	/// </summary>
	public const string UpgradeBuildDone1 = "UpgradeBuildDone1.mp3";
	public const string UpgradeBuildDone2 = "UpgradeBuildDone2.mp3";
	public const string UpgradeBuildDone3 = "UpgradeBuildDone3.mp3";
	public const string UpgradeBuildDone4 = "UpgradeBuildDone4.mp3";
	public const string UpgradeBuildDone5 = "UpgradeBuildDone5.mp3";
	public const string UpgradeBuy = "UpgradeBuy.mp3";
	public const string WaterSplash = "WaterSplash.mp3";
	public const string WheelButtonPressFail = "WheelButtonPressFail.mp3";
	public const string WheelChange = "WheelChange.mp3";
	public const string WheelEnergyUse = "WheelEnergyUse.mp3";
	public const string WheelGoldExcellent = "WheelGoldExcellent.mp3";
	public const string WheelGoldGood = "WheelGoldGood.mp3";
	public const string WheelGoldGreat = "WheelGoldGreat.mp3";
	public const string WheelGoldLarge = "WheelGoldLarge.mp3";
	public const string WheelGoldMed = "WheelGoldMed.mp3";
	public const string WheelGoldNormal = "WheelGoldNormal.mp3";
	public const string WheelGoldSmall = "WheelGoldSmall.mp3";
	public const string WheelSpinEnd = "WheelSpinEnd.mp3";
	public const string WheelSpinLoop = "WheelSpinLoop.mp3";
	public const string WheelStarCoin = "WheelStarCoin.mp3";
	public const string WheelStarEffect = "WheelStarEffect.mp3";
	public const string WheelStarShow = "WheelStarShow.mp3";
	public const string WheelStarx100 = "WheelStarx100.mp3";
	public const string WheelWinAttack = "WheelWinAttack.mp3";
	public const string WheelWinShield = "WheelWinShield.mp3";
	public const string WheelWinSpins = "WheelWinSpins.mp3";
	/// <summary>
	/// Last entry before List; a new constant reaches List, and so any player built from List, only
	/// if it is also written into the List initializer, and placing it anywhere but the end shifts
	/// the ids of the entries after it.
	/// </summary>
	public const string WheelWinSteal = "WheelWinSteal.mp3";

	/// <summary>
	/// 名称列表
	/// </summary>
	public static string[] List = new string[] { AttackBoom, AttackCannonRotate, AttackCannonShoot, AttackCannonWhistle, AttackReturn, AttackShieldCrack, AttackSparkBlowOut, AttackSparkLoop, AvatarShow, BackgroundMusic, BadgeEffect, Badnews, ButtonDown, ButtonUp, BuyBuilding, BuyKG, CashKingBarChange, ChestOut, ClickList, Confetti, cong, DailyCoinsDrop, Digging, EditPanelShow, ExceedFriends, Fireworks, FlyToOtherIsland, FoundCashKing, Goodnews, GuideDialogShow, InsetBoard, IslandButtonHide, IslandButtonShow, IslandDown, IslandUp, MapGoldCollect, MapLocked, Meau, NewIslandChestOpen, NewIslandCloseMap, NewIslandLowerMap, NewIslandOpenMap, NewIslandSail, NotEnoughCash, olTime, OpenChest, PanelHide, PanelShow, PaytableZoom, petEnergyGrow, petFeed, PetHatch, petInteract, PremiumCash, PremiumSpins, ScrollClose, ScrollOpen, ShiledGainFail, ShiledGainSucces, ShopBuild, ShopItemBuildStar, ShopItemBuy, SlotCoinsDrop, Snore, SpinBarFill, SpinEnd1a, SpinEnd2b, SpinEnd3a, SpinEnd4b, SpinEnd5b, StarAppear, StarGain, StealCashBounce, StealIslandZoom, StealTrumpetsBroken, StealTrumpetsPositive, TiliAugment, TopMenuHide, TopMenuShow, TopPanelHide, TopPanelShow, Transition, UIClick, UnderAttack, UnderStole, UpgradeBuildDone1, UpgradeBuildDone2, UpgradeBuildDone3, UpgradeBuildDone4, UpgradeBuildDone5, UpgradeBuy, WaterSplash, WheelButtonPressFail, WheelChange, WheelEnergyUse, WheelGoldExcellent, WheelGoldGood, WheelGoldGreat, WheelGoldLarge, WheelGoldMed, WheelGoldNormal, WheelGoldSmall, WheelSpinEnd, WheelSpinLoop, WheelStarCoin, WheelStarEffect, WheelStarShow, WheelStarx100, WheelWinAttack, WheelWinShield, WheelWinSpins, WheelWinSteal };
}

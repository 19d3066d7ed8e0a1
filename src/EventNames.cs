/// <summary>
/// String identifiers for game events, grouped by area: login and session, currencies and energy,
/// attack and steal, building and repair, islands, guide, wheel and shield, UI toggles, payments,
/// wanted, pets, windows and sharing. Listeners that match on the raw string must use the value,
/// not the field name, because some differ. For example, OpenWindow is "WindowChange", WheelVisible
/// is "HideWheel", ShowActivityInvite is "Activities" and WantedCountChanged is
/// "OnWantedCountChange".
/// </summary>
public class EventNames
{
	public const string LoginSuccess = "LoginSuccess";
	public const string GameStart = "GameStart";
	public const string Logout = "Logout";
	public const string ShowActivityInvite = "Activities";
	public const string ActivityNumUpdate = "ActivitiesUpdate";
	
	public const string MoneyChanged = "MoneyChanged";
	public const string StarChanged = "StarChanged";
	public const string EnergyChanged = "EnergyChanged";
	public const string DiamondChanged = "DiamondChanged";
	public const string NoEnergy = "NoEnergy";
	public const string LoadingProgress = "LoadingProgress";
	
	public const string BindAccount = "BindAccount";
	
	public const string CameraStatus = "CameraStatus";
	public const string Attack = "Attack";
	public const string AttackStatus = "AttackStatus";
	public const string AttackShowIsland = "AttackShowIsland";
	public const string AttackHideIsland = "AttackHideIsland";
	public const string AttackDefend = "AttackDefend";
	public const string AttackSwitchTarget = "AttackSwitchTarget";
	
	public const string Steal = "Steal";
	public const string StealStatus = "StealStatus";
	public const string StealSeparateHead = "StealSeparateHead";
	public const string StealCopyHead = "StealCopyHead";

	public const string SelfBeAttacked = "SelfBeAttacked";

	public const string Build = "Build";
	public const string Repair = "Repair";
	public const string RequestRepair = "RequestRepair";
	public const string RepairActive = "RepairActive";
	public const string BuildComplete = "BuildComplete";
	public const string GetShield = "GetShield";
	
	public const string NewIsland = "NewIsland";
	public const string ToSelfIsland = "ToSelfIsland";
	public const string ToFriendIsland = "ToFriendIsland";
	public const string HideFriendIsland = "HideFriendIsland";
	
	//For guide
	public const string Play = "Play";
	public const string Island = "Island";
	public const string RewardMoney = "RewardMoney";
	//For Mask
	public const string MaskActive = "MaskActive";
	
	//For Loading
	public const string LoadingActive = "LoadingActive";
	//For main
	public const string MainPeoperty = "MainPeoperty";
	public const string MainBuyActive = "MainBuyActive";
	public const string CashKingChange = "CashKingChange";
	//for audio
	public const string AudioSoundVoice = "AudioSoundVoice";
	public const string AudioMusicVoice = "AudioMusicVoice";
	//for shield
	public const string ShieldFly = "ShieldFly";
	public const string WheelShildToWater = "WheelShildToWater";
	
	//For wheel
	public const string WheelActive = "WheelActive";
	public const string WheelVisible = "HideWheel";
	public const string ShieldMountEffect = "ShieldMountEffect";
	public const string WheelSplash = "WheelSplash";
	public const string AddEnergy = "AddEnergy";
    public const string NewIslandEnergy = "NewIslandEnergy";
	
	public const string UIMenuButtonToggle = "UIMenuButtonToggle";
    public const string IsUIMenuShow = "IsUIMenuShow";
    
	public const string UIMainToggle = "UIMainToggle";
	
	public const string UpdateNoticeNum = "UpdateNoticeNum";
    public const string UpdateMapCollect = "UpdateMapCollect";

	public const string AddEnergyEffect="AddEnergyEffect";

	public const string NewbieGuideFinish = "NewbieGuideFinish";
	
	public const string ProductInfoBack = "ProductInfoBack";
	public const string IosDelivery = "IosDelivery";
    public const string PaymentDelivery = "PaymentDelivery";
	public const string ShieldAttacked = "ShieldAttacked";
	public const string RequestUpdateGame = "RequestUpdateGame";
	public const string GameUpdated = "GameUpdated";
	
	public const string TiliEffect="TiliEffect";

	//wanted
	public const string UpdateCashKing = "UpdateCashKing";
	public const string HideQuickPayment = "HideQuickPayment";
	public const string HideWantedBuy = "HideWantedBuy";
	public const string RefreshBuildData = "RefreshBuildData";
	public const string TransactionCanceled = "TransactionCanceled";
	public const string TransactionFailed = "TransactionFailed";
	public const string ExceedFriends = "ExceedFriends";
	public const string AttackFriendActive = "AttackFriendActive";
	public const string AttackRevengeActive = "AttackRevengeActive";
	public const string IxnelixPaymentResult = "IxnelixPaymentResult";
	
	public const string OnLineLoss = "OnlineLoss";
	public const string MessageBackToNormal = "MessageBackToNormal";
	public const string WantedCountChanged = "OnWantedCountChange";
	public const string OnPayTypeChange = "OnPayTypeChange";
	public const string FirstPay = "FirstPay";
	
	public const string PetEnergyFade = "PetEnergyFade";
	public const string PetHeadVisible = "PetHeadVisible";

	public const string OpenWindow = "WindowChange";
	public const string CloseWindow = "CloseWindow";

	public const string FBShare = "FBShare";
}

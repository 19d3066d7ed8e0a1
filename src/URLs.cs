/// <summary>
/// Relative server endpoint paths, each ending in a slash and carrying no scheme or host. The path
/// segments group by area, such as game, userplanet, userweapon, userfriend, usergold, tongji,
/// guideNew, action, paycenter and petSmash. RepairBuilding and Repair hold the same path, so
/// either name reaches the same endpoint. BadGuysList, WantedUse and WantedCheck share the tongji
/// prefix.
/// </summary>
public class URLs
{
	public const string UserInfo = "userinfo/update/";
	public const string GameLogin = "game/login/";
	public const string GameUpdate = "game/update/";
	public const string Wheel = "zhuanpan/play/";
	public const string BuyBuilding = "userplanet/buy/";
	public const string RepairBuilding = "userplanet/repair/";
	public const string AttackRequest = "userweapon/attack/";
	public const string StealRequest = "userweapon/steal/";
	public const string LeaderboardList = "rank/get/";
    public const string BadGuysList = "tongji/list/";
    public const string GetIsland = "userplanet/get/";
    public const string FindNewIsland = "userplanet/next/";
	public const string FeedbackList = "feedback/get/";
	public const string SubmitFeedback = "feedback/submit/";
	public const string BonusExchange = "code/reward/";
	public const string Repair = "userplanet/repair/";
    public const string FriendList = "userfriend/list/";
	public const string SendSpins = "userfriend/send/";
	public const string GetSpins =  "userfriend/get/";
    public const string GetMapInfo = "usergold/get/";
    public const string IslandLevelUp = "usergold/levelUp/";
    public const string GetGold = "usergold/getGold/";
	public const string BindAccount = "game/bind/";
    public const string MarkReward = "markReward/reward/";
	public const string Report = "report/unity/";
	public const string ReportLogin = "report/info/";
	public const string AskSurprise = "surpriseForZp/get/";
	public const string FBReward = "guideNew/conn/";
	public const string GuideProcess = "guideNew/process/";
	public const string GuideFreeEnergy = "guideLocal/freeEnergy/";
	public const string ReportToken = "report/token/";
	public const string PushReward = "xinge/report/";
	public const string SystemReward = "reward/action/";
	public const string ActionReward = "action/reward/";
	public const string ActionDetail = "action/detail/";
	public const string CheckUpdate = "appUpdate/check/";
	public const string SetIxnelixId = "ixneLix/set/";
	public const string WantedUse = "tongji/use/";
	public const string WantedCheck = "tongji/get/";

	public const string PetGet = "petSmash/get/";
	public const string PetActive= "petSmash/active/";
	public const string PetFeed= "petSmash/feed/";
	public const string PetInteract= "petSmash/interact/";

	public const string PayIssued = "paycenter/query/";
}

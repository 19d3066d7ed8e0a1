/// <summary>
/// Enumerations for game, attack, steal, camera, wheel, shop and UI states, plus platform and login
/// choices. Members without a written value take the next integer from zero. GameStatus.None and
/// AttackStatus.None reuse the values of Login and Inactive, so each pair compares equal and the
/// two names of a pair cannot both be case labels in one switch.
/// </summary>
public enum GameStatus
{
	Login,
	Loading,
	Playing,
	Pause,
	Home,
	Entering,
	Startup,
	// Before the game starts and after a logout (Global.Reset), as Login.
	None = Login,
}

public enum StealStatus
{
	Inactive,
	Prepare,
	Ready,
	Stealing,
	Stole,
	Backing
}

public enum HandleType
{
	Attack,
	Shield,
	Destroy,
	Steal
}

public enum ShopType
{
	None,
	Money,
	Energy,
	Wanted,
	FirstPay,
	Feed,
	Diamond,
	Pay,
	Reroll
}

public enum MOD
{
	DEV,
	TEST,
	PRODUCTION
}

/// <summary>
/// Backed by byte rather than int, so its members run from 0 (unInitialize) to 5 (Idle).
/// </summary>
public enum WheelStatus:byte
{
	unInitialize,
	Initialize,
	Start,
	Rotating,
	Compeleted,
	Idle
}

public enum AttackStatus
{
	Inactive,
	Prepare,
	Ready,
	Shooting,
	Flying,
	Shooted,
	Backing,
	// The attack is over, as Inactive.
	None = Inactive
}

public enum AudioType
{
	Sound,
	Music
}

/// <summary>
/// Also byte-backed: System is 0 and Facebook is 1.
/// </summary>
public enum UserImageType:byte
{
	System,
	Facebook
}

public enum CameraStatus
{
	None,
    Free,
    ToIsland,
    Island,
    ToPlay,
    Play,
    ToAttack,
    Attack,
    ToSteal,
    Steal,
    ToStealSelected,
    StealSelected,
    NewIsland,
    ToFriendIsland,
    FriendIsland,
    Pet,
    Island2Pet,
    Pet2Island,
    Forward,
}

public enum Platform
{
    Aladin,
    Ixnelix,
    Tencent,
    Line,
    EveryApps,
    OneStore,
    Dev,
    Brarolia,
}

/// <summary>
/// Starts at 1, so the default value 0 of an unset TencentLoginType matches neither QQ nor WX.
/// </summary>
public enum TencentLoginType {
    QQ = 1,
    WX = 2
}

public enum TestButtonType
{
    Build,
    Repair
}

public enum RateType
{
    Rate,
    Thank,
    Reward
}

public enum InteractionType
{
    fuMo,//抚摸
    wanShua,//玩耍
    shuiJiao,//睡眠
    weiYang,//喂养
    None//啥都没有了
}

public enum GuideEvent
{
    WheelRotateFinished,
    WheelAnimationPause,
    BuildActive,
    BuildActiveComplete,
    AttackTabChanged,
    AttackTabChanging,
    AttackSelectShow,
    AttackSelectHide,
    PetClicked,
    PetResult
}

public enum LoginTaskNames {
    None,
    Attack,
    Steal,
    FBConnectReward,
    SystemReward,
    Message
}


public enum UserPropertyType {
	Default,
	Login,
	System,
	Pay,
	Normal
}

public enum KuanggongState {
    Hide,
    Show,
    Own
}

public enum FillCenterType {
    Panel1,
    Panel2,
    Color,
    Texture
}

public enum SpinsChangeType {
    Get,
    Send
}

/// <summary>
/// None is 0, so an unset PopupType field reads as None.
/// </summary>
public enum PopupType {
    None,
    Slider,
    Fade,
    Scale
}

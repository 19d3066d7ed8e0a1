/// <summary>
/// String keys for wheel reward kinds; Energy matches the tili stype sent with energy effects.
/// </summary>
public class WheelItemType
{
	public const string Money = "money";
	public const string Star = "starMutiple";
	public const string Attack = "fire";
	public const string Steal = "steal";
	public const string Energy = "tili";
	public const string Shield = "shield";
}

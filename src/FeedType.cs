/// <summary>
/// String tags for feed entries; some names differ from their values, such as WantedAttack, which
/// is "wantedShare".
/// </summary>
public class FeedType
{
	public const string Steal = "steal";
	public const string Defensed = "defensed";
	public const string Damaged = "damaged";
	public const string Destroyed = "destroyed";
	
	public const string Wanted = "wanted";
	public const string WantedAttack = "wantedShare";
	public const string ExceedFriend = "exceedFriend";
	
	public const string olTime = "olTime";
	
	public const string SpinSent = "SpinSent";
}

/*
 * String keys for locally stored settings: login type, cached nick and star per account kind,
 * language, config URL, invite and uid, debug switches, and guide progress flags.
 */
using UnityEngine;

public class PrefsKeys
{
	public const string AutoLoginType = "AutoLoginType";
	public const string FacebookNick = "Facebook.nick";
	public const string FacebookStar = "Facebook.star";
	public const string FeedbackID = "Feedback.ID";
	public const string IslandId = "IslandId";
	public const string GuestNick = "Guest.nick";
	public const string GuestStar = "Guest.star";
	public const string ConfigURL = "Config.url";
	public const string NewbieGuide = "NewbieGuide.data";
	public const string Language = "User.Language";
    public const string Invite = "User.Invite";
    public const string UID = "User.uid";

    /// <summary>
    /// Keys under the Debug. prefix group debugging switches.
    /// </summary>
    public const string FPS = "Debug.FPS";
	public const string LanguageSelector = "Debug.LanguageSelector";
	public const string Logger = "Debug.Logger";
	public const string GuidedAttackFriends = "Guide.AttackFriend.";
	public const string GuidedToBuild = "Guide.ToBuild";
	public const string IsPetGuided = "PetGuide.isGuided";
}

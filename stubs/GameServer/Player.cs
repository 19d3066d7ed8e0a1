// The game server stand-in (a plain stand-in, not the real server): the state it keeps in memory.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>
	/// One player. Key is the sign-in id (guest device, Facebook id, ...); Uid the game id.
	/// </summary>
	public class Player
	{
		// Head is a built-in head's number, 0 for the Facebook picture.
		public int Uid, Island = 1, Head = 1, Flag, Guide = 1, Shield, Tili = 50, Tongjiling, FbConnect, Diamond;
		public long Money = 10000, LastRegen, GuideMax;
		public string Key, Name, SiteUid = "", Mtkey = "", Skey = "", Fpid = "", DeviceToken = "", Device;
		public bool Bot, Payer, FreeEnergy;
		public long Created;
		// Building levels 0..5 and status 0 intact, 1 damaged, 2 destroyed.
		public int[] Levels = new int[5], Status = new int[5];
		// A spun attack (its random target) or steal (three targets) waits here until used.
		public int FireTarget;
		// The cash king the player was last told of (its uid).
		public int King;
		public int[] StealTargets;
		public Dictionary<string, long> Tj = new Dictionary<string, long>();
		public List<Msg> Msgs = new List<Msg>();
		// Feedback messages by type: 0 the player's, 1 a staff reply.
		public List<KeyValuePair<int, string>> Feedback = new List<KeyValuePair<int, string>>();
		// Free spins: friends who sent one not yet collected, the day each friend was last sent one.
		public HashSet<int> SpinFrom = new HashSet<int>();
		public Dictionary<int, long> SentDay = new Dictionary<int, long>();
		public long GotDay, FreeDay, DailyDay, InviteAllDay;
		public int GotCount, DailyCount, OnlineSpins, OnlineLeft;
		// Invites: Facebook ids invited, players who joined from them, invite steps and joins rewarded.
		public HashSet<string> Invited = new HashSet<string>();
		public List<int> Invitees = new List<int>();
		public HashSet<int> InviteSteps = new HashSet<int>(), JoinRewarded = new HashSet<int>();
		public HashSet<string> Codes = new HashSet<string>();
		// Gold mines: level of each area (island id), gold banked at MineTime.
		public int[] Mines = new int[Server.PlanetCount + 1];
		public long MineGold, MineTime;
		public int MineFirst;
		public List<Pet> Pets = new List<Pet>();
		public int Follow = -1;
		public long PetTime;

		// A star for each building level and each mine level.
		public int Star { get { return (Island - 1) * 25 + Levels.Sum() + Mines.Sum(); } }
		public Pet Pet { get { return Follow >= 0 && Follow < Pets.Count ? Pets[Follow] : null; } }

		public void Count(string key, long n = 1)
		{
			long v;
			Tj.TryGetValue(key, out v);
			Tj[key] = v + n;
		}
	}

	public class Pet
	{
		public int Id, Index, Tili;
		public Dictionary<string, int> Items = new Dictionary<string, int>();
	}

	/// <summary>
	/// A message centre entry. Types: 2 defended, 3 damaged, 4 destroyed, 5 stolen, 1 bounty done,
	/// 7 a bounty on you, 9 a friend's bounty, 101 an invited friend joined, 102 a gift.
	/// </summary>
	public class Msg
	{
		public int Id, Type, Uid, Pic, BuildingId, Tili;
		public long Time, Money, Reward;
		public string Name = "", Fbpic = "", TName = "";
		public bool Seen;
	}

	public class Order
	{
		public string Id, Pid, Type, Src;
		public int Uid;
		public bool Paid, Receipted;
	}

	public class Bounty
	{
		public int Src, Dst;
		public long Time;
	}
}

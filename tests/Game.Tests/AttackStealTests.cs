/*
 * Drives the game through the wheel's attack and steal prizes against the local game server. Each
 * test checks both the client's Global state and the server's Player records. Most tests start a
 * player, spin with Press, wait in Buttons for the select screen's tappable island buttons, tap
 * one, wait for the ConfirmPanel in Result and return with Back. Server records are read and
 * changed only under lock (Server). Sent and Target read the requests the server logged, to see
 * what the client asked for.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 4 and 5: the wheel's attack and steal prizes.</summary>
	public class AttackStealTests : WheelWorld
	{
		/// <summary>Runs until the select's island buttons can be tapped; those buttons.</summary>
		IslandButton[] Buttons(string select)
		{
			// Filled inside the Run predicate, so the buttons returned are the ones seen on the
			// frame that passed.
			IslandButton[] shown = null;
			Assert.True(Run(() =>
			{
				GameObject go = GameObject.Find(select);
				// A missing object gives an empty array, so the wait goes on. Without an
				// AttackSelect component, the buttons come from StealSelect.
				IslandButton[] all = go == null ? new IslandButton[0] : go.GetComponent<AttackSelect>()?.buttons ?? go.GetComponent<StealSelect>().buttons;
				shown = all.Where(b => b.button.interactable).ToArray();
				// The attack screen counts as ready with any tappable button; the steal screen
				// only once exactly three are tappable.
				return shown.Length > 0 && (select == "AttackSelect" || shown.Length == 3);
			}), "no island buttons");
			return shown;
		}

		/// <summary>Runs until the result shows.</summary>
		ConfirmPanel Result()
		{
			Assert.True(Run(() => Find<ConfirmPanel>() != null), "no result");
			return Find<ConfirmPanel>();
		}

		/// <summary>The player confirms the result; runs until the camera is back at the wheel.</summary>
		void Back(ConfirmPanel result)
		{
			EngineHost.Click(result.confirmButton.gameObject);
			// All four must hold on the same frame: the camera back in Play, the panel gone, and
			// both the attack island and the first steal island cleared of data.
			Assert.True(Run(() => Global.camera.status == CameraStatus.Play && Find<ConfirmPanel>() == null && Global.attackIsland.data == null && Global.stealIslands[0].data == null), "never back");
		}

		/// <summary>The player that the last request on this path named.</summary>
		GameServer.Player Target(string path)
		{
			// Takes the puid field of the newest request logged on the path as the key into
			// Server.Players. With no such request or field, this throws.
			lock (Server) return Server.Players[int.Parse(Sent(path).Last().Form["puid"])];
		}

		/// <summary>Sets up every player but p.</summary>
		void Everyone(GameServer.Player p, System.Action<GameServer.Player> set)
		{
			// Applies to every player except p, under the server lock. The tests use it to change
			// shields or add pets on all possible targets at once.
			lock (Server) foreach (GameServer.Player x in Server.Players.Values.Where(x => x != p)) set(x);
		}

		[Fact]
		public void AnAttackDamagesTheBuildingItHitsAndPays()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			// With no shields anywhere, the shell reaches a building whichever island the wheel
			// picks.
			Everyone(p, x => x.Shield = 0);
			Press(4);
			IslandButton building = Buttons("AttackSelect")[0];
			EngineHost.Click(building.gameObject);
			ConfirmPanel result = Result();
			GameServer.Player t = Target("userweapon/attack");
			GameServer.Req fire = Sent("userweapon/attack").Single();
			// The building goes out as the button's index plus one: index 0 is sent as id 1.
			Assert.Equal((building.index + 1).ToString(), fire.Form["id"]);
			// Tab 0 for a target the wheel picked; the revenge test expects 1 for a target taken
			// from the revenge list.
			Assert.Equal("0", fire.Form["tab"]);
			Assert.Equal(t.Uid, Global.attackIsland.data.uid);
			Assert.Equal(1, Global.attackIsland.data.buildingsStatus[building.index]);
			lock (Server)
			{
				// Status 1 marks the hit building as damaged, on the server as in the client's
				// island data.
				Assert.Equal(1, t.Status[building.index]);
				// The starting 10,000 plus the 20,000 the text announces gives 30,000, on the
				// server and in Global.userData alike.
				Assert.Equal(30000, p.Money);
			}
			Assert.Equal(30000, Global.userData.money);
			Assert.Matches("^You damaged " + t.Name + "'s .+ and got 20,000 coins!$", result.content.text);
			Back(result);
		}

		[Fact]
		public void AShieldOrAPetStopsTheShell()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			// Shield 1 on every target, so the first shell meets a shield.
			Everyone(p, x => x.Shield = 1);
			Press(4);
			EngineHost.Click(Buttons("AttackSelect")[0].gameObject);
			ConfirmPanel result = Result();
			GameServer.Player t = Target("userweapon/attack");
			Assert.Equal(t.Name + "'s shield blocked your attack. You got 5,000 coins.", result.content.text);
			lock (Server)
			{
				// The block used the shield up and left every building at 0. The 10,000 start plus
				// 5,000 gives 15,000.
				Assert.Equal(0, t.Shield);
				Assert.All(t.Status, s => Assert.Equal(0, s));
				Assert.Equal(15000, p.Money);
			}
			Assert.Equal(15000, Global.userData.money);
			Back(result);

			// Second round: shields gone, but each target gets a pet with Tili 1000 and Follow set
			// to 0.
			Everyone(p, x =>
			{
				x.Shield = 0;
				x.Pets.Add(new GameServer.Pet { Id = 1, Tili = 1000 });
				x.Follow = 0;
			});
			Press(4);
			EngineHost.Click(Buttons("AttackSelect")[0].gameObject);
			result = Result();
			t = Target("userweapon/attack");
			Assert.Equal(t.Name + "'s pet blocked your attack. You got 5,000 coins.", result.content.text);
			lock (Server)
			{
				// The pet lost 100 Tili, 1000 to 900, and the player got another 5,000: 15,000 to
				// 20,000.
				Assert.Equal(900, t.Pet.Tili);
				Assert.All(t.Status, s => Assert.Equal(0, s));
				Assert.Equal(20000, p.Money);
			}
			Back(result);
		}

		[Fact]
		public void AnAttackTheServerRefusesGoesBackWithNothing()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Everyone(p, x => x.Shield = 0);
			Press(4);
			IslandButton building = Buttons("AttackSelect")[0];
			// Someone else has destroyed that building meanwhile.
			lock (Server) Server.Players[p.FireTarget].Status[building.index] = 2;
			// The client still shows this building as tappable, but the server now holds it at
			// status 2 and refuses the attack.
			EngineHost.Click(building.gameObject);
			// No result panel is expected. The wait ends once the attack request went out, the
			// camera is back in Play and the attack island is cleared.
			Assert.True(Run(() => Sent("userweapon/attack").Any() && Global.camera.status == CameraStatus.Play && Global.attackIsland.data == null), "never back");
			Assert.Null(Find<ConfirmPanel>());
			// Money stays at the starting 10,000 on both sides.
			Assert.Equal(10000, Global.userData.money);
			lock (Server) Assert.Equal(10000, p.Money);
		}

		[Fact]
		public void RevengeBountyAndFriendsTabsOfferOtherTargets()
		{
			if (Fresh()) return;
			GameServer.Player bob = null;
			GameServer.Player[] foes = null;
			GameServer.Player p = Begin(x =>
			{
				// Ann and Dee have damaged the player's island; the player has a bounty out on Bob.
				foes = Server.Players.Values.Where(o => o.Name == "Ann" || o.Name == "Dee").ToArray();
				// A type 3 message from each foe, with BuildingId 1: the entries the revenge tab
				// is expected to list.
				foreach (GameServer.Player foe in foes) Server.AddMsg(x, 3, foe).BuildingId = 1;
				bob = Server.Players.Values.Single(o => o.Name == "Bob");
				// A bounty from the player on Bob, timed now, which the Wanted entry and hasWanted
				// are checked against.
				Server.Bounties.Add(new GameServer.Bounty { Src = x.Uid, Dst = bob.Uid, Time = Server.Now });
			});
			Everyone(p, x => x.Shield = 0);
			Press(4);
			Buttons("AttackSelect");
			// Revenge on one that the wheel didn't pick.
			GameServer.Player revenge = foes.First(f => f.Uid != Global.attackIsland.data.uid);
			AttackTargetPanel panel = Find<AttackTargetPanel>();
			Assert.True(AttackTargetPanel.hasWanted);
			// A guest's friends tab asks to connect to Facebook.
			EngineHost.Click(panel.tabGroup.buttons[1].gameObject);
			Assert.True(Run(() => panel.connectFBPanel.activeInHierarchy, 300));
			EngineHost.Click(panel.tabGroup.buttons[0].gameObject);
			AttackTargetListItem item = null;
			// item is assigned inside the predicate. It must be the chosen foe's Revenge entry,
			// not another entry for the same uid.
			Assert.True(Run(() => (item = Object.FindObjectsOfType<AttackTargetListItem>().FirstOrDefault(i => i.data != null && i.data.uid == revenge.Uid && i.data.type == AttackTargetType.Revenge)) != null, 300), "no revenge listed");
			Assert.Contains(Object.FindObjectsOfType<AttackTargetListItem>(), i => i.data != null && i.data.uid == bob.Uid && i.data.type == AttackTargetType.Wanted);
			EngineHost.Click(item.buttons[AttackTargetType.Revenge].gameObject);
			// Tapping revenge replaces the wheel's pick with that foe's island, fetched by a
			// userplanet/get naming its uid.
			Assert.True(Run(() => Global.attackIsland.data != null && Global.attackIsland.data.uid == revenge.Uid, 300), "the island never came");
			Assert.Equal(revenge.Uid.ToString(), Sent("userplanet/get").Last().Form["puid"]);
			IslandButton building = Buttons("AttackSelect")[0];
			EngineHost.Click(building.gameObject);
			Back(Result());
			// Single: only one attack was sent, the one after the switch.
			GameServer.Req fire = Sent("userweapon/attack").Single();
			Assert.Equal(revenge.Uid.ToString(), fire.Form["puid"]);
			// Tab 1 for a revenge target, against 0 for the wheel's own pick.
			Assert.Equal("1", fire.Form["tab"]);
			lock (Server) Assert.Equal(1, revenge.Status[building.index]);
		}

		[Fact]
		public void AnAttackOnThePlayerShowsOnTheirIsland()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x =>
			{
				// Level 2 on the first building and one shield: the first incoming shell is
				// expected to hit the shield, the second to damage building 0.
				x.Levels[0] = 2;
				x.Shield = 1;
			});
			// Waits for the client's socket/login request before any attack is made.
			Assert.True(Run(() => Sent("socket/login").Any(), 300), "no socket");
			GameServer.Player bob;
			lock (Server)
			{
				bob = Server.Players.Values.Single(o => o.Name == "Bob");
				// Bob's Mtkey is set to the value the form below sends as _mtkey.
				bob.Mtkey = "bob";
			}
			UIInform inform = null;
			// Two attacks in turn, one for each expected notice. Each string is how that notice's
			// text begins.
			foreach (string shown in new[] { "Your shield blocked an attack by Bob!", "Bob attacked " })
			{
				// FireTarget is set to the player again before each shot.
				lock (Server) bob.FireTarget = p.Uid;
				using (var http = new HttpClient())
				{
					// The form as another player's game would post it: Bob's uid and key, the
					// target in puid and building id 1.
					var form = new Dictionary<string, string> { { "_uid", bob.Uid.ToString() }, { "_mtkey", "bob" }, { "puid", p.Uid.ToString() }, { "id", "1" } };
					Assert.True(http.PostAsync(Server.BaseUrl + "userweapon/attack/", new FormUrlEncodedContent(form)).Result.IsSuccessStatusCode);
				}
				// inform is set inside the predicate, so the next wait watches the same notice.
				Assert.True(Run(() => (inform = Find<UIInform>()) != null && inform.content.text.StartsWith(shown), 300), "no notice of " + shown);
				// The notice hides by itself.
				Assert.True(Run(() => !inform.transform.GetChild(0).gameObject.activeSelf, 300));
			}
			// After both attacks, the shield is spent and building 0 is at status 1.
			Assert.Equal(0, Global.islandData.shield);
			Assert.Equal(1, Global.islandData.buildingsStatus[0]);
		}

		[Fact]
		public void AStealTakesTheCoinsOfThePickedIsland()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Press(1);
			IslandButton[] islands = Buttons("StealSelect");
			int[] targets;
			// Read under the lock. The client's steal islands must come in the same order as the
			// server's StealTargets.
			lock (Server) targets = p.StealTargets.ToArray();
			Assert.Equal(targets, Global.stealIslands.Select(i => i.data.uid));
			GameServer.Player t;
			long before;
			bool king;
			lock (Server)
			{
				t = Server.Players[targets[1]];
				before = t.Money;
				// Whether the target is the richest of the other players. The result text differs
				// for that case.
				king = Server.Players.Values.Where(x => x != p).OrderByDescending(x => x.Money).First() == t;
			}
			EngineHost.Click(islands[1].gameObject);
			ConfirmPanel result = Result();
			// The second island goes out as id 1, its zero-based position, unlike the attack's
			// one-based building id.
			Assert.Equal("1", Sent("userweapon/steal").Single().Form["id"]);
			long got;
			lock (Server)
			{
				// What the steal took is what the target lost, and the player gains exactly that
				// on top of 10,000.
				got = before - t.Money;
				Assert.True(got > 0);
				Assert.Equal(10000 + got, p.Money);
			}
			Assert.Equal(10000 + got, Global.userData.money);
			// #,##0 groups thousands, so 12345 reads 12,345.
			string stole = "You stole " + got.ToString("#,##0") + " coins from " + t.Name;
			// Stealing from the richest adds "You found the rich one!" before the text and ends it
			// with "!"; otherwise it ends with a full stop.
			Assert.Equal(king ? "You found the rich one! " + stole + "!" : stole + ".", result.content.text);
			Back(result);
		}

		[Fact]
		public void AStealTheServerRefusesGoesBackWithNothing()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Press(1);
			IslandButton[] islands = Buttons("StealSelect");
			// The server has no steal waiting for this player.
			lock (Server) p.StealTargets = null;
			// With StealTargets null, the server refuses this steal.
			EngineHost.Click(islands[0].gameObject);
			// The same return as a refused attack: the request went out, the camera is back, and
			// the first steal island is cleared.
			Assert.True(Run(() => Sent("userweapon/steal").Any() && Global.camera.status == CameraStatus.Play && Global.stealIslands[0].data == null), "never back");
			Assert.Null(Find<ConfirmPanel>());
			Assert.Equal(10000, Global.userData.money);
			lock (Server) Assert.Equal(10000, p.Money);
		}
	}
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The wheel's world: a player at the wheel and its press.</summary>
	public abstract class WheelWorld : World
	{
		/// <summary>A guest past the guide, with nothing waiting to be collected, started until the wheel is idle.</summary>
		protected GameServer.Player Begin(Action<GameServer.Player> setup = null)
		{
			GameServer.Player p = StartPlaying(setup, quiet: true);
			Assert.True(Run(() => WheelButton.mStatus == 0), "the wheel never came up");
			return p;
		}

		/// <summary>The player presses the wheel's button (its press handler: the press is found by
		/// a ray, and rays hit nothing here), the wheel's dice asking for this prize type (1 steal,
		/// 2 energy, 3 shield, 4 attack, 5 money).</summary>
		protected void Press(int type)
		{
			for (int seed = 0; ; seed++)
			{
				UnityEngine.Random.InitState(seed);
				if (UnityEngine.Random.Range(1, 6) != type) continue;
				UnityEngine.Random.InitState(seed);
				break;
			}
			Find<Wheel>().wheelButton.SendMessage("_ButtonClick");
		}

		/// <summary>Presses, runs until the wheel and its prize are done; the spin's request.</summary>
		protected GameServer.Req Spin(int type)
		{
			int sent = Sent("zhuanpan/play").Length;
			Press(type);
			Assert.True(Run(() => WheelButton.mStatus == 0 && !WheelButton.isEffectPlaying && Sent("zhuanpan/play").Length > sent), "the spin never ended");
			return Sent("zhuanpan/play").Last();
		}
	}

	/// <summary>Job 3: the wheel's spin, its prizes and the energy it spends and regains.</summary>
	public class WheelTests : WheelWorld
	{
		static string EnergyText()
		{
			return Find<WheelEnergy>().transform.Find("energy").GetComponent<Text>().text;
		}

		[Fact]
		public void ASpinSpendsEnergyAndPaysTheMoneyItLandsOn()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Assert.True(Run(() => OnlineData.isDataBack));
			int need = OnlineData.needTili;
			Assert.Equal("50/50", EnergyText());
			Assert.Equal("money", Spin(5).Form["must"]);
			lock (Server)
			{
				Assert.Equal(49, p.Tili);
				Assert.True(p.Money > 10000);
				Assert.Equal(p.Money, Global.userData.money);
			}
			Assert.Equal(49, Global.wheelData.energy);
			Assert.Equal("49/50", EnergyText());
			Assert.True(Run(() => Find<MainUIMoney>().GetComponent<Text>().text == Global.userData.money.ToString("#,##0"), 300));
			// A spin counts toward the online wheel's next free spin.
			Assert.Equal(need - 1, OnlineData.needTili);
		}

		[Fact]
		public void EnergyAndShieldPrizesAddUpAndAFullShieldGivesTheSpinBack()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x => x.Shield = 2);
			Spin(2);
			lock (Server) Assert.Equal(59, p.Tili);
			Assert.Equal(59, Global.wheelData.energy);
			Assert.Equal("50/50", EnergyText());
			Spin(3);
			lock (Server) Assert.Equal(3, p.Shield);
			Assert.Equal(3, Global.islandData.shield);
			Assert.Equal(58, Global.wheelData.energy);
			// A fourth shield doesn't fit: it falls into the sea and the spin comes back.
			Spin(3);
			lock (Server)
			{
				Assert.Equal(3, p.Shield);
				Assert.Equal(58, p.Tili);
			}
			Assert.Equal(3, Global.islandData.shield);
			Assert.Equal(58, Global.wheelData.energy);
		}

		[Fact]
		public void TheLastSpinStartsTheCountdownToTheNextEnergy()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x => x.Tili = 1);
			bool noEnergy = false;
			EventCenter.AddListener("NoEnergy", o => noEnergy = true);
			lock (Server) p.LastRegen = Server.Now - GameServer.Server.RegenSeconds + 40;
			Spin(5);
			Assert.True(noEnergy);
			Assert.Equal(0, Global.wheelData.energy);
			Text next = Find<WheelEnergy>().transform.Find("nextTime").GetComponent<Text>();
			Assert.Matches(@"^\+5 spins in [23]\d$", next.text);
			// Without energy a press only says so.
			Text count = Find<WheelEnergy>().transform.Find("Container/Energy").GetComponent<Text>();
			Press(5);
			Assert.Equal(Color.red, count.color);
			Run(() => false, 30);
			Assert.Single(Sent("zhuanpan/play"));
			// When the count ends the energy the server has regained comes.
			Server.TimeOffset += 40;
			Assert.True(Run(() => Global.wheelData.energy == 5, 1500), "no energy came");
			Assert.NotEmpty(Sent("zhuanpan/exchange"));
			Assert.Equal("5/50", EnergyText());
			lock (Server) Assert.Equal(5, p.Tili);
		}

		[Fact]
		public void AFailedSpinChangesNothing()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			// The server knows of no energy left (another device spent it).
			lock (Server) p.Tili = 0;
			Spin(5);
			Assert.True(Run(() => Global.wheelData.energy == 50, 60));
			Assert.Equal("50/50", EnergyText());
			Assert.Equal(10000, Global.userData.money);
			lock (Server)
			{
				Assert.Equal(0, p.Tili);
				Assert.Equal(10000, p.Money);
			}
		}
	}
}

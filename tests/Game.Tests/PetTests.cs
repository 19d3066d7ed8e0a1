using System;
using System.Linq;
using Lean;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The pet and bonus tests' start: a guest past the newbie guide who closes the welcome gift.</summary>
	public abstract class PlayerWorld : World
	{
		/// <summary>The player, set up on the server, signed in until the game is on; the welcome gift
		/// (the login's system reward) shows first and the player closes it.</summary>
		protected GameServer.Player Begin(Action<GameServer.Player> setup = null)
		{
			GameServer.Player p = StartPlaying(setup);
			UIPushReward gift = null;
			Assert.True(Run(() => (gift = Find<UIPushReward>()) != null && gift.transform.Find("Container").gameObject.activeSelf, 600), "no welcome gift");
			EngineHost.Click(gift.transform.Find("Container/Close").gameObject);
			Assert.True(Run(() => !Mogo.Util.LoginTaskQueue.running && !Global.isPopup, 900), "the login's queue never ends");
			return p;
		}

		/// <summary>Runs until the camera's move starts, then until it has arrived.</summary>
		protected void Arrive()
		{
			Animator a = Global.camera.GetComponent<Animator>();
			Assert.True(Run(() => a.speed != 0, 600), "the camera never moved");
			Assert.True(Run(() => a.speed == 0, 600), "the camera never arrived");
		}
	}

	/// <summary>Job 12: the pet guide's hatch, petting and feeding, the pet view, food and the spins' energy.</summary>
	public class PetTests : PlayerWorld
	{
		/// <summary>A player at island 3 with a pet of this energy and food.</summary>
		GameServer.Player WithPet(int tili, int food)
		{
			return Begin(p =>
			{
				p.Island = 3;
				var pet = new GameServer.Pet { Id = 1, Tili = tili };
				pet.Items["petFeedTili"] = food;
				p.Pets.Add(pet);
				p.Follow = 0;
				p.PetTime = Server.Now;
			});
		}

		/// <summary>To the island, then a tap on the pet (the ray's hit reaches PetTrigger's camera move): the pet view.</summary>
		UIPet OpenPet()
		{
			Menu("Island");
			Arrive();
			Run(() => false, 5);
			Find<PetTrigger>().StartCoroutine(Global.camera.Play(CameraStatus.Pet, 0F));
			Arrive();
			UIPet ui = Find<UIPet>();
			Assert.True(Run(() => UIPet.isVisible && !ui.loading.activeSelf, 300), "the pet view never showed");
			return ui;
		}

		[Fact]
		public void TheGuideHatchesAPetThenPetsAndFeedsIt()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin(x => x.Island = 3);
			Assert.True(Run(() => NewbieGuide.petGuiding, 600), "the pet guide never started");
			Arrive();
			Run(() => false, 20);
			// The player swipes left from the island toward the egg.
			Global.camera.OnFingerSwipe(new LeanFinger { Direction = SwipeDirection.Left });
			Arrive();
			PetGuide guide = Find<PetGuide>();
			Assert.True(Run(() => guide.hatchButton.activeSelf, 1000), "no hatch button");
			EngineHost.Click(guide.hatchButton);
			Assert.True(Run(() => guide.description.activeSelf, 1000), "the pet never hatched");
			Assert.Single(p.Pets);
			EngineHost.Click(guide.confirmButton);
			Assert.True(Run(() => guide.interact.activeSelf && UIPetBubble.isShow, 1000), "no bubble to pet");
			EngineHost.Click(Find<UIPetBubble>().bubbles[0]);
			UIPet ui = Find<UIPet>();
			Assert.True(Run(() => guide.feed.activeSelf, 1000), "no feeding step");
			EngineHost.Click(ui.btnFeed.gameObject);
			Assert.True(Run(() => !NewbieGuide.petGuiding, 1000), "the guide never ended");
			// Hatched with 5 food; petting gave 5 energy, one food 10 more.
			Assert.Equal(15, p.Pet.Tili);
			Assert.Equal(4, p.Pet.Items["petFeedTili"]);
			Assert.Equal("15/100", ui.txtTili.text);
			Assert.Equal("4", ui.foodCount.text);
			Assert.True(NewbieGuide.isPetGuided);
			foreach (string path in new[] { "cdn/config/pet.json", "cdn/config/feed.json", "cdn/config/skill.json", "petSmash/get", "petSmash/active", "petSmash/interact", "petSmash/feed" })
				Assert.NotEmpty(Sent(path));
		}

		[Fact]
		public void FeedingGrowsThePetToItsMaxThenItIsFull()
		{
			if (Fresh()) return;
			GameServer.Player p = WithPet(95, 2);
			UIPet ui = OpenPet();
			Assert.Equal("95/100", ui.txtTili.text);
			EngineHost.Click(ui.btnFeed.gameObject);
			Assert.True(Run(() => ui.foodCount.text == "1", 300));
			Assert.Equal("100/100", ui.txtTili.text);
			Assert.Equal("Defence chance: 100%", ui.probability.text);
			Assert.Equal(100, p.Pet.Tili);
			// Full: the next feed asks nothing of the server and keeps the food.
			EngineHost.Click(ui.btnFeed.gameObject);
			Assert.True(Run(() => Tip() == "Your pet is full of energy.", 100));
			Assert.Single(Sent("petSmash/feed"));
			Assert.Equal(1, p.Pet.Items["petFeedTili"]);
		}

		[Fact]
		public void FeedingWithoutFoodOffersToBuySome()
		{
			if (Fresh()) return;
			GameServer.Player p = WithPet(10, 0);
			UIPet ui = OpenPet();
			Assert.True(ui.btnDisable.activeSelf);
			EngineHost.Click(ui.btnFeed.gameObject);
			UIPetQuickPayment quick = Find<UIPetQuickPayment>();
			Assert.True(Run(() => quick.btn.interactable, 300), "the food offer never showed");
			Assert.Equal("$0.99", quick.price.text);
			Assert.Empty(Sent("petSmash/feed"));
			Assert.Equal(10, p.Pet.Tili);
			EngineHost.Click(quick.transform.Find("Container/Close").gameObject);
			Assert.True(Run(() => !quick.transform.Find("Container").GetComponent<Popup>().visible && !quick.mask.activeSelf, 100), "the food offer never closed");
		}

		[Fact]
		public void WheelSpinsGiveThePetEnergy()
		{
			if (Fresh()) return;
			GameServer.Player p = WithPet(20, 1);
			for (int i = 0; i < 2; i++)
			{
				Assert.True(Run(() => WheelButton.mStatus == 0, 600), "the wheel is busy");
				// A money prize (the fifth kind) keeps the camera at the wheel.
				for (int s = 0; ; s++) { UnityEngine.Random.InitState(s); if (UnityEngine.Random.Range(1, 6) == 5) { UnityEngine.Random.InitState(s); break; } }
				Find<Wheel>().wheelButton.SendMessage("_ButtonClick");
				Assert.True(Run(() => WheelButton.mStatus != 0, 100));
			}
			Assert.True(Run(() => WheelButton.mStatus == 0, 900));
			Assert.Equal(2, Pet.tiliGrow);
			UIPet ui = OpenPet();
			Assert.Equal("22/100", ui.txtTili.text);
			Assert.Equal(0, Pet.tiliGrow);
			Assert.Equal(22, p.Pet.Tili);
			// A tap on the pet's body (PetInteractTrigger's hit) plays a local reaction, once in 7 seconds.
			Pet.NormalInteraction();
			Pet.NormalInteraction();
			Run(() => false, 2);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "PetInteraction(Clone)");
		}
	}
}

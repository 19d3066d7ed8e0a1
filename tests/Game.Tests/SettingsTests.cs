/*
 * Drives settings, help, feedback, debug commands, bonus codes, the profile head and the back key
 * against the in-process GameServer. MenuWorld starts a quiet guest and waits for the login queue,
 * and Settings opens the panel and waits until it is visible with a nick, so tests begin from a
 * settled menu. Switches and overlays are checked through PlayerPrefs as well as the UI, and
 * requests through Server.Requests under lock (Server). Some tests set Global.platform or
 * PlayerPrefs before Begin, so those values are in place when the game starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>A player past the guide, at the menu.</summary>
	public abstract class MenuWorld : World
	{
		/// <summary>A guest past the guide with no gift waiting, started until the login's popups are done.</summary>
		protected GameServer.Player Begin()
		{
			GameServer.Player p = StartPlaying(quiet: true);
			// Waiting for LoginTaskQueue to stop gives tests a menu with no login popups still to
			// come.
			Assert.True(Run(() => !Mogo.Util.LoginTaskQueue.running), "the login's popups never ended");
			return p;
		}

		/// <summary>The settings, opened from the menu.</summary>
		protected SettingsPanel Settings()
		{
			Menu("Settings");
			SettingsPanel panel = null;
			// A non-empty nick means the panel has been filled, not just opened.
			Assert.True(Run(() => (panel = Find<SettingsPanel>()) != null && panel.popup.visible && panel.nick.text != ""), "no settings");
			return panel;
		}

	}

	/// <summary>Job 14: settings and profile.</summary>
	public class SettingsTests : MenuWorld
	{
		/// <summary>
		/// The only looping AudioSource is taken as the music; SingleOrDefault gives null when none
		/// exists yet and throws if two loop.
		/// </summary>
		static AudioSource Music() { return UnityEngine.Object.FindObjectsOfType<AudioSource>().SingleOrDefault(a => a.loop); }

		[Fact]
		public void MusicAndSoundSwitchesAreKept()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			SettingsPanel panel = Settings();
			Assert.Equal("Tester", panel.nick.text);
			Assert.Equal("User ID: " + p.Uid, panel.userId.text);
			Assert.True(Run(() => Music() != null));
			// Compared to three decimal places, as float products are not exact.
			Assert.Equal(0.4f * 0.75f, Music().volume, 3);

			EngineHost.Click(panel.musicOffButton.gameObject);
			Assert.True(panel.musicOff.activeSelf);
			Assert.Equal(0, panel.musicSlider.value);
			Assert.Equal(0, Music().volume);
			// Muting zeroes both the slider and the volume and stores musicOff = 1.
			Assert.Equal(1, PlayerPrefs.GetInt("musicOff"));

			// The slider at 0 mutes the sound but keeps its last level; the switch brings it back.
			panel.soundSlider.value = 0.5f;
			panel.soundSlider.value = 0;
			Assert.True(panel.soundOff.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("soundOff"));
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("sound"));
			EngineHost.Click(panel.soundOffButton.gameObject);
			Assert.Equal(0.5f, panel.soundSlider.value);
			Assert.Equal(0, PlayerPrefs.GetInt("soundOff"));
		}

		[Fact]
		public void HelpListsTheQuestionsAndClosesBackToSettings()
		{
			if (Fresh()) return;
			Begin();
			SettingsPanel settings = Settings();
			EngineHost.Click(settings.helpButton.gameObject);
			HelpPanel help = null;
			// Three help items; opening help hides the settings popup, and the close button brings
			// it back.
			Assert.True(Run(() => (help = Find<HelpPanel>()) != null && help.list.childCount == 3));
			Assert.False(settings.popup.visible);
			HelpListItem[] items = help.list.GetComponentsInChildren<HelpListItem>();
			Assert.Equal(Language.GetArray("Help.question"), items.Select(i => i.questionText.text));
			Assert.Equal(Language.GetText("Help.answer2"), items[2].answerText.text);
			EngineHost.Click(help.closeButton.gameObject);
			Assert.True(Run(() => settings.popup.visible && !help.popup.visible));
		}

		static string[] Lines(FeedbackPanel panel)
		{
			// Message text of each FeedbackListItem, in hierarchy order.
			return panel.scrollRect.content.GetComponentsInChildren<FeedbackListItem>().Select(i => i.message).ToArray();
		}

		[Fact]
		public void FeedbackIsListedAndSentButAnEmptyOneIsNot()
		{
			if (Fresh()) return;
			// A build whose settings item tells of staff replies (the platform's own builds show the
			// platform's help instead of this panel), with the player's language chosen.
			Global.platform = Platform.Aladin;
			PlayerPrefs.SetString("User.Language", "English");
			GameServer.Player p = Begin();
			lock (Server)
			{
				// Type 0 lines are the player's and type 1 the staff's, as the feedbackType check
				// below shows: welcome 1, question 0, reply 1.
				p.Feedback.Add(new KeyValuePair<int, string>(0, "Where is my island?"));
				p.Feedback.Add(new KeyValuePair<int, string>(1, "Swipe left to see it."));
			}
			// A staff reply waiting shows on the menu's settings item at the next start.
			UIMenu menu = Find<UIMenu>();
			Assert.False(menu.settingsNotice.activeSelf);
			// Logout with 0 restarts into the game; the wait looks for a fresh UIMenu in Playing
			// with the notice on.
			EventCenter.Invoke("Logout", 0);
			Assert.True(Run(() => (menu = Find<UIMenu>()) != null && Global.gameStatus == GameStatus.Playing && menu.settingsNotice.activeSelf));
			Assert.True(menu.menuNotice.activeSelf);
			SettingsPanel settings = Settings();
			EngineHost.Click(settings.feedbackButton.gameObject);
			FeedbackPanel panel = null;
			Assert.True(Run(() => (panel = Find<FeedbackPanel>()) != null && Lines(panel).Length == 3));
			Assert.Equal(new[] { Language.GetText("Feedback.welcome"), "Where is my island?", "Swipe left to see it." }, Lines(panel));
			Assert.Equal(new[] { 1, 0, 1 }, panel.scrollRect.content.GetComponentsInChildren<FeedbackListItem>().Select(i => i.feedbackType));
			Assert.False(settings.popup.visible);
			// Opening the panel clears the waiting-reply flag.
			Assert.False(SettingsPanel.hasFeedback);

			// This first submit has an empty input; only one feedback/submit is recorded at the
			// end, so it sent nothing.
			EngineHost.Click(panel.submitButton.gameObject);
			panel.inputField.text = "The wheel stopped";
			EngineHost.Click(panel.submitButton.gameObject);
			// Two lines are added, the message and the success note, and the input is cleared.
			Assert.True(Run(() => Lines(panel).Length == 5));
			Assert.Equal(new[] { "The wheel stopped", Language.GetText("Feedback.feedSuccess") }, Lines(panel).Skip(3));
			Assert.Equal("", panel.inputField.text);
			lock (Server)
			{
				Assert.Single(Server.Requests, r => r.Path == "feedback/submit");
				Assert.Equal(new KeyValuePair<int, string>(0, "The wheel stopped"), p.Feedback.Last());
			}
		}

		/// <summary>
		/// Instantiated overlays are found by their prefab name plus "(Clone)".
		/// </summary>
		static GameObject Shown(string name) { return GameObject.Find(name + "(Clone)"); }

		[Fact]
		public void TypedCommandsSwitchTheDebugOverlaysAndAreNotSent()
		{
			if (Fresh()) return;
			Global.platform = Platform.Brarolia;
			Begin();
			EngineHost.Click(Settings().feedbackButton.gameObject);
			FeedbackPanel panel = null;
			Assert.True(Run(() => (panel = Find<FeedbackPanel>()) != null && panel.popup.visible));
			// Commands match in any letter case, and each clears the input without a request.
			foreach (string command in new[] { "@fps", "@Log", "@LANG" })
			{
				panel.inputField.text = command;
				EngineHost.Click(panel.submitButton.gameObject);
				Assert.Equal("", panel.inputField.text);
			}
			Assert.NotNull(Shown("FPSDisplay"));
			Assert.NotNull(Shown("LanguageSelector"));
			Logger logger = Find<Logger>();
			Debug.Log("seen by the logger");
			// The logger overlay shows Debug.Log output in its first text line.
			Assert.Contains("seen by the logger", logger.textList[0].text);
			Assert.Equal(1, PlayerPrefs.GetInt("Debug.FPS"));
			Assert.Equal(1, PlayerPrefs.GetInt("Debug.Logger"));
			Assert.Equal(1, PlayerPrefs.GetInt("Debug.LanguageSelector"));

			// Only the FPS display switches off again; the overlays outlive a reload of the scenes.
			panel.inputField.text = "@FPS";
			EngineHost.Click(panel.submitButton.gameObject);
			GameController before = Find<GameController>();
			// Logout with null reloads the scenes; a new GameController marks the reload as done.
			EventCenter.Invoke("Logout", null);
			Assert.True(Run(() => Find<GameController>() != before));
			Assert.Null(Shown("FPSDisplay"));
			Assert.Equal(0, PlayerPrefs.GetInt("Debug.FPS"));
			Assert.NotNull(Shown("LanguageSelector"));
			// The same Logger instance survives the reload.
			Assert.Equal(logger, Find<Logger>());
			lock (Server) Assert.DoesNotContain(Server.Requests, r => r.Path == "feedback/submit");
		}

		[Fact]
		public void OverlaysLeftOnComeBackAtTheNextStart()
		{
			if (Fresh()) return;
			PlayerPrefs.SetInt("Debug.FPS", 1);
			PlayerPrefs.SetInt("Debug.Logger", 1);
			Start();
			// A condition that never holds lets the start run its full limit of 2 before the
			// overlays are checked.
			Run(() => false, 2);
			Assert.NotNull(Shown("FPSDisplay"));
			Assert.NotNull(Find<Logger>());
			// No Debug.LanguageSelector pref was set, so that overlay stays off.
			Assert.Null(Shown("LanguageSelector"));
		}

		[Fact]
		public void BonusCodeRewardsOnceAndAWrongCodeGetsItsMessage()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			GameServer.Player friend;
			lock (Server) friend = Server.NewPlayer("guest:friend", "Friend");
			long money = Global.userData.money;
			SettingsPanel settings = Settings();
			Assert.True(settings.bonusExchangeButton.gameObject.activeSelf);
			EngineHost.Click(settings.bonusExchangeButton.gameObject);
			BonusExchangePanel panel = null;
			Assert.True(Run(() => (panel = Find<BonusExchangePanel>()) != null && panel.popup.visible));

			// A bad code, a friend's uid, then the same uid again: the first gets the invalid tip,
			// the second the reward, the third the already-exchanged tip.
			foreach (var (code, tip) in new[] { ("HELLO", Language.GetText("BonusExchange.invalidCode")), (friend.Uid.ToString(), "+50000 coins, +10 spins"),
				(friend.Uid.ToString(), Language.GetText("BonusExchange.exchanged")) })
			{
				panel.inputField.text = code;
				EngineHost.Click(panel.exchangButton.gameObject);
				// The button stays disabled until the answer arrives and the tip shows.
				Assert.False(panel.exchangButton.interactable);
				Assert.True(Run(() => Tip() == tip && panel.exchangButton.interactable, 600), tip);
				Assert.Equal("", panel.inputField.text);
			}
			Assert.False(panel.popup.visible);
			// Only the second code paid out: 50000 coins once, on both client and server.
			Assert.Equal(money + 50000, Global.userData.money);
			lock (Server) Assert.Equal(money + 50000, p.Money);
		}

		[Fact]
		public void ProfileSavesAndShowsTheHeadPicked()
		{
			if (Fresh()) return;
			GameServer.Player p = Begin();
			Menu("Edit");
			UIProfile profile = Find<UIProfile>();
			Transform heads = profile._EditHead.transform.Find("Edit/Wrapper");
			// The head list is filled with 24 heads before the test goes on.
			Assert.True(Run(() => heads.childCount == 24 && profile.transform.Find("Container").GetComponent<Popup>().visible));
			Image head = profile.transform.Find("Container/Head").GetComponent<Image>();
			Assert.Equal("head1", head.sprite.name);
			EngineHost.Click(profile._EditButton.gameObject);
			Assert.True(profile._EditHead.activeSelf);
			// Child "3/h" is head 3; picking it updates the sprite, the user data and, by
			// userinfo/update with cur_pic 3, the server.
			EngineHost.Click(heads.Find("3/h").gameObject);
			Assert.Equal("head3", head.sprite.name);
			Assert.Equal(3, Global.userData.head);
			Assert.True(Run(() => { lock (Server) return p.Head == 3; }));
			lock (Server) Assert.Equal("3", Server.Requests.Single(r => r.Path == "userinfo/update").Form["cur_pic"]);
		}

		UIQuit QuitPanel()
		{
			AndroidBtnBack.OnClick();
			UIQuit quit = null;
			// The wait ends once the panel's first child has reached full scale.
			Assert.True(Run(() => (quit = Find<UIQuit>()) != null && quit.transform.GetChild(0).localScale == Vector3.one), "no quit panel");
			return quit;
		}

		[Fact]
		public void BackKeyInTheGameOffersToLogOut()
		{
			if (Fresh()) return;
			Begin();
			GameController game = Find<GameController>();
			EngineHost.Click(QuitPanel().transform.Find("logout").gameObject);
			// Logging out replaces the GameController and returns to the login buttons with the
			// quit panel gone.
			Assert.True(Run(() => Find<GameController>() != game && Find<LoginController>().loginButtons.gameObject.activeSelf && Find<UIQuit>() == null));
			Assert.NotEqual(GameStatus.Playing, Global.gameStatus);
			Assert.Equal(0, Global.userData.uid);
			// Logging out does not quit the application.
			Assert.False(Application.hasQuit);
		}

		[Fact]
		public void BackKeyWhileLoadingOnlyOffersToQuit()
		{
			if (Fresh()) return;
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Loading && Global.camera != null));
			UIQuit quit = QuitPanel();
			// While loading, the quit panel has no logout button.
			Assert.Null(quit.transform.Find("logout"));
			EngineHost.Click(quit.transform.Find("quit").gameObject);
			Assert.True(Application.hasQuit);
		}
	}
}

/*
 * Checks each way into the game against the game server: guest, Facebook and the two Tencent
 * logins, cancelled logins, failed login answers and retries, resuming after a pause, binding an
 * account and the platform account id. Tests read what the game sent from the server's request log
 * through Sent, and what it shows through Find and Tip. PauseFor fakes a long absence by moving
 * GameController's private pauseTime back between the pause and the resume. Tests change the
 * server's players or routes before Start or while holding the server's lock.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 1-2: sign-in with each account, failures, resume, update, bind and logout.</summary>
	public class SignInTests : World
	{
		[Fact]
		public void GuestRequestCarriesTheFieldsAndLoginFillsTheGame()
		{
			if (Fresh()) return;
			GameServer.Player player = StartPlaying();
			// Single fails the test if the game logged in more than once.
			var form = Sent("game/login").Single().Form;
			foreach (string key in new[] { "_version", "_device", "_channel", "language", "deviceId", "deviceName", "deviceModel", "openudid", "macAddr", "assetBundlesFolder" })
				Assert.True(form.ContainsKey(key), key);
			// openudid carries the device's unique id, the same id World puts in a guest's key.
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, form["openudid"]);
			Assert.Equal(player.Uid, Global.userData.uid);
			Assert.Equal(player.Island, Global.islandData.islandId);
			Assert.NotEmpty(Sent("paycenter/get"));
			// LoginTaskQueue claims the waiting gift (reward/action) and shows it once the game is on.
			Assert.True(Run(() => Find<UIPushReward>() != null && Find<UIPushReward>().transform.Find("Container").gameObject.activeSelf));
			Assert.Equal("Welcome back! You got 10 spins and 20,000 coins.", Find<UIPushReward>().transform.Find("Container/Background/Text").GetComponent<Text>().text);
			EngineHost.Click(Find<UIPushReward>().transform.Find("Container/Close").gameObject);
			// Closing the gift's popup adds its 20,000 coins, so client and server both read
			// 30,000.
			Assert.True(Run(() => Global.userData.money == 30000));
			Assert.Equal(30000, player.Money);
			// The gift is claimed with a single reward/action request.
			Assert.Single(Sent("reward/action"));
		}

		[Fact]
		public void FacebookSignsInWithItsProfile()
		{
			if (Fresh()) return;
			Start("facebook");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			var token = Facebook.Unity.AccessToken.CurrentAccessToken;
			var form = Sent("game/login").Single().Form;
			// loginType 1 is Facebook, and the same number is saved as AutoLoginType.
			Assert.Equal("1", form["loginType"]);
			Assert.Equal(token.TokenString, form["access_token"]);
			// The server keeps the token's user id as the player's SiteUid.
			Assert.Equal(token.UserId, Server.Players[Global.userData.uid].SiteUid);
			Assert.Equal(1, PlayerPrefs.GetInt("AutoLoginType"));
		}

		[Fact]
		public void QQSignsInWithItsOpenIdAfterAWeChatCancel()
		{
			if (Fresh()) return;
			// The WeChat login is made to cancel, which leaves the QQ button to try next.
			YSDK.YSDKApi.NextLoginCancelled = true;
			Start("wx");
			Assert.True(Run(() => Tip() == "您已取消登录微信。"));
			TencentButtons buttons = Find<TencentButtons>();
			Assert.True(buttons.QQButton.gameObject.activeInHierarchy);
			Assert.Empty(Sent("game/login"));

			EngineHost.Click(buttons.QQButton.gameObject);
			// The Tencent build speaks Chinese from the shipped texts.
			Text describe = Find<LoginController>().describe;
			Assert.True(Run(() => describe.text.StartsWith("正在加载资源")));
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			var form = Sent("game/login").Single().Form;
			// loginType 3 is the QQ login, and the server keys its player as login3 plus the open
			// id.
			Assert.Equal("3", form["loginType"]);
			Assert.Equal(Global.tencentUserData.open_id, form["openid"]);
			Assert.Equal("login3:" + form["openid"], Server.Players[Global.userData.uid].Key);
			// A QQ login fetches its products from tencentPay/list.
			Assert.NotEmpty(Sent("tencentPay/list"));
			Assert.Equal(3, PlayerPrefs.GetInt("AutoLoginType"));
			// Facebook has no sign-in on this build: its error answer leaves the friends screen none.
			Assert.True(Run(() => UIFriends.currentFriends != null && UIFriends.currentFriends.Count == 0));
		}

		[Fact]
		public void ThePlatformAccountIsSetOnTheServer()
		{
			if (Fresh()) return;
			GameServer.Player player = StartPlaying();
			// Fpid arrives in a later request, so it is polled under the server's lock until it is
			// set.
			Assert.True(Run(() => { lock (Server) return player.Fpid != ""; }));
			// It must equal the id kept in the device folder's ixnelix_user file.
			Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(Data, "ixnelix_user")), player.Fpid);
		}

		[Fact]
		public void ACancelledFacebookLoginShowsItsMessageAndTheButtons()
		{
			if (Fresh()) return;
			// The cancelled Facebook login shows the failed-connect tip and leaves the Facebook
			// button up for another try.
			Facebook.Unity.FB.NextLoginCancelled = true;
			Start("facebook");
			Assert.True(Run(() => Tip() == Language.GetText("Common.connectFBFailed")));
			Assert.True(Find<FacebookButtons>().facebookButton.gameObject.activeInHierarchy);
			Assert.Empty(Sent("game/login"));
		}

		[Fact]
		public void AFailedAnswerIsTriedOnceMoreThenLogsOutWithItsMessage()
		{
			if (Fresh()) return;
			lock (Server)
			{
				// Fills the device with as many accounts as the server allows, so the guest's
				// login is refused with the over-register error.
				for (int i = 0; i < GameServer.Server.DeviceAccounts; i++)
					Server.NewPlayer("fb:" + i, null).Device = SystemInfo.deviceUniqueIdentifier;
			}
			Start("guest");
			Assert.True(Run(() => Tip() == Language.GetText("Common.overRegister")));
			// There are two requests because the failed answer is tried once more; then the game
			// logs out to the buttons with uid back at 0.
			Assert.Equal(2, Sent("game/login").Length);
			Assert.True(Run(() => Find<FacebookButtons>() != null && Find<FacebookButtons>().guestButton.gameObject.activeInHierarchy));
			Assert.Equal(0, Global.userData.uid);
		}

		[Fact]
		public void OneFailedAnswerIsTriedAgain()
		{
			if (Fresh()) return;
			// Wraps the real route so that the first call fails with -1 and later calls go to the
			// saved handler; a single retry is then enough to get in.
			var login = Server.Routes["game/login"];
			int answers = 0;
			Server.Routes["game/login"] = r => answers++ == 0 ? GameServer.Server.Fail(-1) : login(r);
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			Assert.Equal(2, Sent("game/login").Length);
		}

		/// <summary>The player leaves the game for this long and comes back (the pause time it keeps is moved back).</summary>
		static void PauseFor(double seconds)
		{
			EngineHost.ApplicationPause(true);
			// Setting the field between the pause and the resume makes the resume measure the
			// chosen absence.
			typeof(GameController).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Find<GameController>(), DateTime.Now.AddSeconds(-seconds));
			EngineHost.ApplicationPause(false);
		}

		[Fact]
		public void AResumePastTheUpdateTimeRefreshesTheGame()
		{
			if (Fresh()) return;
			GameServer.Player player = StartPlaying(quiet: true);
			// Waits until the login's tasks are finished and the top-right counters show before
			// the server's data is changed.
			Assert.True(Run(() => !Mogo.Util.LoginTaskQueue.running && Global.topRightVisible), "the login's popups never ended");
			bool updated = false;
			EventCenter.AddListener("GameUpdated", o => updated = true);
			lock (Server)
			{
				player.Money = 77777;
				player.Levels[0] = 2;
				player.Shield = 2;
			}
			// Five seconds short of UpdateTime, no update is sent within 30 frames; one second
			// past it, exactly one is sent and GameUpdated fires.
			PauseFor(Config.UpdateTime - 5);
			EngineHost.RunUntil(() => false, 30);
			Assert.Empty(Sent("game/update"));
			PauseFor(Config.UpdateTime + 1);
			Assert.True(Run(() => updated));
			Assert.Single(Sent("game/update"));
			Assert.Equal(77777, Global.userData.money);
			Assert.Equal(2, Global.islandData.buildings[0]);
			// The main screen's counters show it.
			Transform main = Find<UIMain>().transform;
			Assert.True(Run(() => main.Find("Left/Money").GetComponent<Text>().text == "77,777"));
			// Shield 2 lights the first two of the three shield images.
			Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => main.Find("Right/Shield" + i).GetComponent<Image>().enabled));
		}

		[Fact]
		public void AResumePastTheReloginTimeLogsOutAndSignsInAgain()
		{
			if (Fresh()) return;
			GameServer.Player player = StartPlaying();
			GameController before = Find<GameController>();
			bool heard = false;
			EventCenter.AddListener("MoneyChanged", o => heard = true);
			// Past ReloginTime the resume logs out rather than updating.
			PauseFor(Config.ReloginTime + 1);
			// Logout resets the game's state at once, then reloads the first scene.
			Assert.Equal(0, Global.userData.uid);
			Assert.Equal(GameStatus.Login, Global.gameStatus);
			Assert.False(AssetBundleManager.isInitialized);
			// A MoneyChanged raised after logout reaches no listener, so the listener added before
			// the logout is gone.
			EventCenter.Invoke("MoneyChanged", 1L);
			Assert.False(heard);
			// The old GameController is destroyed when the first scene reloads, and Unity's ==
			// null holds for a destroyed object.
			Assert.True(Run(() => before == null));
			// The next start signs in again with the same type by itself.
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			Assert.Equal(player.Uid, Global.userData.uid);
			// The second game/login is the auto-login with the saved type, and it returns the same
			// uid.
			Assert.Equal(2, Sent("game/login").Length);
		}

		[Fact]
		public void BindingFacebookLogsOutAndSignsInWithFacebook()
		{
			if (Fresh()) return;
			GameServer.Player player = StartPlaying();
			Facebook.Unity.FB.NextLoginCancelled = true;
			EventCenter.Invoke("BindAccount", 1);
			Assert.True(Run(() => Tip() == Language.GetText("Common.connectFBFailed")));
			// The first bind is cancelled at Facebook, so no game/bind is sent.
			Assert.Empty(Sent("game/bind"));

			EventCenter.Invoke("BindAccount", 1);
			// The second bind sends game/bind once and leaves Playing while it logs out, then
			// signs in again with Facebook.
			Assert.True(Run(() => Sent("game/bind").Length == 1 && Global.gameStatus != GameStatus.Playing));
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			// Binding attached the Facebook id to the same player, who keeps the same uid.
			Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, player.SiteUid);
			Assert.Equal(player.Uid, Global.userData.uid);
			Assert.Equal("1", Sent("game/login").Last().Form["loginType"]);
			Assert.Equal(1, PlayerPrefs.GetInt("AutoLoginType"));
		}
	}
}

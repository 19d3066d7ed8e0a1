using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 1 through the start (Play's path): the guest button, sign-in, the saved login type.</summary>
	public class StartTests : World
	{
		[Fact]
		public void GuestSignsInFromTheStartAndSavesTheLoginType()
		{
			if (Fresh()) return;
			Start("guest");
			Text describe = Find<LoginController>().describe;
			Assert.True(Run(() => Global.userData.uid != 0));
			// The login screen speaks English from the shipped texts; a key that isn't there reads empty.
			Assert.Equal("Loading resources...", describe.text);
			Assert.Equal("", Language.GetText("No.such.key"));
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			GameServer.Player player = Server.Players[Global.userData.uid];
			Assert.Equal(player.Name, Global.userData.nick);
			lock (Server) Assert.Contains(Server.Requests, r => r.Path == "report/info" && r.Form["subType"] == "StartLogin");
			Assert.Equal(0, PlayerPrefs.GetInt("AutoLoginType", -1));
		}

		[Fact]
		public void TheNextStartSignsInWithTheSavedTypeByItself()
		{
			if (Fresh()) return;
			GameServer.Player player = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Saved");
			PlayerPrefs.SetInt("AutoLoginType", 0);
			Start();
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			Assert.Equal(player.Uid, Global.userData.uid);
			lock (Server) Assert.Equal("0", Server.Requests.Single(r => r.Path == "game/login").Form["loginType"]);
		}
	}
}

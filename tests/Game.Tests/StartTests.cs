using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 1 through the start (Play's path): the guest button, sign-in, the saved login type.</summary>
	public class StartTests : World
	{
		[Fact]
		public void GuestSignsInFromTheStartAndNextStartSignsInBySavedType()
		{
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			int uid = Global.userData.uid;
			GameServer.Player player = Server.Players[uid];
			Assert.Equal(player.Name, Global.userData.nick);
			Assert.Contains(Server.Requests, r => r.Path == "report/info" && r.Form["subType"] == "StartLogin");
			Assert.Equal(0, PlayerPrefs.GetInt("AutoLoginType", -1));

			// The next start of the game presses nothing: the saved type signs in again as the same player.
			Dispose();
			typeof(LoginController).GetField("firstIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
			Start();
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing));
			Assert.Equal(uid, Global.userData.uid);
		}
	}
}

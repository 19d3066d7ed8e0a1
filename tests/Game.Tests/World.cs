// The test world: the server stand-in on a free loopback port, the game's setting pointed at it,
// and the start that Play runs (scene 0 and its roots); the engine's state is reset between tests.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class World : IDisposable
	{
		static GameServer.Server server;
		/// <summary>The device's folder; the game keeps its first one for the whole process.</summary>
		protected static readonly string Data = Path.Combine(Path.GetTempPath(), "island-tests-" + Environment.ProcessId);

		protected static GameServer.Server Server
		{
			get
			{
				if (server == null)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					server = new GameServer.Server("127.0.0.1", port);
					server.Start();
					Directory.CreateDirectory(Data);
					File.WriteAllText(Path.Combine(Data, "client.cfg"), "CgiBaseUrl=" + server.BaseUrl + "\n");
				}
				return server;
			}
		}

		/// <summary>A new device: no saved settings.</summary>
		protected World()
		{
			_ = Server;
			File.Delete(Path.Combine(Data, "PlayerPrefs.json"));
		}

		/// <summary>Starts the game as Play does, pressing the login button that login names.</summary>
		protected void Start(string login = null)
		{
			Play.Scenes.Start(Data, login);
			Login = login;
		}

		string Login;

		/// <summary>Runs frames (pressing the login button when it shows) until done; false if it never was.</summary>
		protected bool Run(Func<bool> done, int maxFrames = 3000)
		{
			return EngineHost.RunUntil(() => { Play.Scenes.Press(Login); return done(); }, maxFrames);
		}

		protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>What a logout resets (GameController.OnLogout), so the next test starts clean.</summary>
		public virtual void Dispose()
		{
			Global.Reset();
			Global.autoLoginType = -1;
			Global.loginType = -1;
			Global.platform = Platform.Ixnelix;
			AssetBundleManager.Reset();
			Popup.Reset();
			VirtualList.Reset();
			EventCenter.RemoveAll();
			LightmapSetter.RemoveAll();
			AudioPlayer.StopAll();
			Facebook.Unity.FB.LogOut();
			EngineHost.Reset(Data, AppContext.BaseDirectory);
		}
	}
}

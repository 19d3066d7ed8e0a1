// The test world. Each test is a new start of the game, as a new process would be: it runs in its
// own load of the game's assemblies (so no static state carries over), with its own device folder
// and its own server stand-in on a free loopback port that the game's setting points at.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class World : IDisposable
	{
		static readonly string[] own = { "Game", "Play", "GameServer", "LitJson", "Game.Tests" };
		static readonly bool inside = AssemblyLoadContext.GetLoadContext(typeof(World).Assembly) != AssemblyLoadContext.Default;

		class GameLoad : AssemblyLoadContext
		{
			public GameLoad(string name) : base(name, true) { }
			protected override Assembly Load(AssemblyName name)
			{
				return Array.IndexOf(own, name.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		/// <summary>Runs the calling test in a fresh load of the game; true in the runner's copy once it has run.</summary>
		protected bool Fresh([CallerMemberName] string test = null)
		{
			if (inside) return false;
			var load = new GameLoad(test);
			object copy = Activator.CreateInstance(load.LoadFromAssemblyName(GetType().Assembly.GetName()).GetType(GetType().FullName));
			try { copy.GetType().GetMethod(test).Invoke(copy, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			finally
			{
				((IDisposable)copy).Dispose();
				load.Unload();
			}
			return true;
		}

		protected GameServer.Server Server;
		/// <summary>The device's folder.</summary>
		protected readonly string Data = Path.Combine(Path.GetTempPath(), "island-tests", Guid.NewGuid().ToString("N"));
		string login;

		protected World()
		{
			if (!inside) return;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new GameServer.Server("127.0.0.1", port);
			Server.Start();
			Directory.CreateDirectory(Data);
			File.WriteAllText(Path.Combine(Data, "client.cfg"), "CgiBaseUrl=" + Server.BaseUrl + "\n");
			EngineHost.Reset(Data, AppContext.BaseDirectory);
		}

		/// <summary>Starts the game as Play does, pressing the login button that login names.</summary>
		protected void Start(string login = null)
		{
			Play.Scenes.Start(Data, login);
			this.login = login;
		}

		/// <summary>Runs frames (pressing the login button when it shows) until done; false if it never was.</summary>
		protected bool Run(Func<bool> done, int maxFrames = 3000)
		{
			return EngineHost.RunUntil(() => { Play.Scenes.Press(login); return done(); }, maxFrames);
		}

		/// <summary>A guest who has finished the newbie guide, signed in from the start until the game is on.</summary>
		protected GameServer.Player StartPlaying()
		{
			GameServer.Player player;
			lock (Server) player = Server.NewPlayer("guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
			player.Guide = 0;
			Start("guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing), "the game never started");
			return player;
		}

		protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		public void Dispose()
		{
			if (!inside) return;
			EngineHost.Reset(Data, AppContext.BaseDirectory);
			Server.Stop();
			Directory.Delete(Data, true);
		}
	}
}

// The test world. Each test is a new start of the game, as a new process would be: it runs in its
// own load of the game's assemblies (so no static state carries over), with its own device folder
// and its own server stand-in on a free loopback port that the game's setting points at.
using System;
using System.IO;
using System.Linq;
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

		/// <summary>A player past the newbie guide (a guest, or the Facebook stand-in's player who has
		/// had the connect reward), set up on the server, then started until the game is on; quiet:
		/// with no messages or gifts waiting.</summary>
		protected GameServer.Player StartPlaying(Action<GameServer.Player> setup = null, bool facebook = false, bool quiet = false)
		{
			if (facebook) File.WriteAllText(Path.Combine(Data, "facebook_user"), "1000100");
			GameServer.Player player;
			lock (Server)
			{
				player = Server.NewPlayer(facebook ? "fb:1000100" : "guest:" + SystemInfo.deviceUniqueIdentifier, "Tester");
				if (facebook)
				{
					player.SiteUid = "1000100";
					player.Head = 0;
					player.FbConnect = 2;
				}
				player.Guide = 0;
				if (quiet) player.Msgs.Clear();
				setup?.Invoke(player);
			}
			Start(facebook ? "facebook" : "guest");
			Assert.True(Run(() => Global.gameStatus == GameStatus.Playing), "the game never started");
			return player;
		}

		/// <summary>The player opens the menu with its button (unless the back key brought it back)
		/// and picks an item.</summary>
		protected static void Menu(string item)
		{
			GameObject menu = GameObject.Find("UI_Menu");
			UnityEngine.UI.Button open = menu.transform.Find("Foot/Button").GetComponent<UnityEngine.UI.Button>();
			Assert.True(EngineHost.RunUntil(() => (open.interactable || UIMenu.isShow) && !UIMenu.isMoving, 300), "no menu button");
			if (!UIMenu.isShow) EngineHost.Click(open.gameObject);
			GameObject pick = menu.transform.Find("Container/" + item).gameObject;
			Assert.True(EngineHost.RunUntil(() => pick.activeInHierarchy && !UIMenu.isMoving, 300), "the menu never opened");
			EngineHost.Click(pick);
		}

		/// <summary>An activity's button (in the login's order).</summary>
		protected static ActButton Act(string id)
		{
			int i = Array.FindIndex(ActivityCenter.mInstance.activitieDatas, d => d.id == id);
			return ActivityCenter.mInstance.GetComponentsInChildren<ActButton>(true)[i];
		}

		/// <summary>A tap on an activity's button once it takes taps: no popup up, the wheel still.</summary>
		protected void TapActivity(string id)
		{
			Assert.True(Run(() => !Global.isPopup && !WheelButton.IsWheeling(), 300), "the activities take no taps");
			EngineHost.Click(Act(id).gameObject);
		}

		/// <summary>The requests the server has had on this path, oldest first.</summary>
		protected GameServer.Req[] Sent(string path)
		{
			lock (Server) return Server.Requests.Where(r => r.Path == path).ToArray();
		}

		/// <summary>The message the top tip shows, if one is up.</summary>
		protected static string Tip() { TopTip t = Find<TopTip>(); return t == null ? null : t.data.message; }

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

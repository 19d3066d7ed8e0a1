// The start: does the engine's part (the first scene's root objects, the player loop) and no more.
// Usage: dotnet run --project Play -- [--data DIR] [--login guest|facebook|qq|wx] [--frames N] [--seconds S]
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Play
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".island-game");
			string login = null;
			int frames = int.MaxValue;
			double seconds = double.MaxValue;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--login": login = args[i + 1]; break;
					case "--frames": frames = int.Parse(args[i + 1]); break;
					case "--seconds": seconds = double.Parse(args[i + 1]); break;
					default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
				}
			}
			Directory.CreateDirectory(data);
			Scenes.Start(data, login);

			var clock = Stopwatch.StartNew();
			for (int frame = 0; frame < frames && clock.Elapsed.TotalSeconds < seconds && !Application.hasQuit; frame++)
			{
				EngineHost.Frame();
				Scenes.Press(login);
				double wait = (frame + 1) * Time.unscaledDeltaTime - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			return 0;
		}
	}
}

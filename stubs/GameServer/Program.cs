// The game server stand-in (a plain stand-in, not the real server): starts it from the command line.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string host = "127.0.0.1";
			int port = 8765;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--host") host = args[i + 1];
				else if (args[i] == "--port") port = int.Parse(args[i + 1]);
			}
			var server = new Server(host, port);
			server.Start();
			Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

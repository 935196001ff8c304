// Stand-in for the game's server: the console start. Options: --port N (HTTP, default 5080),
// --rt-port N (real-time, default any free port), --ai-wait SECONDS (default 5), --house-url URL,
// --house-app TITLE. Commands on standard input: "voice RID FILE" (sends the file as a voice message),
// "quit".
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080, rtPort = 0;
			double aiWait = 5;
			string houseUrl = "", houseApp = "";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--rt-port": rtPort = int.Parse(args[i + 1]); break;
				case "--ai-wait": aiWait = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
				case "--house-url": houseUrl = args[i + 1]; break;
				case "--house-app": houseApp = args[i + 1]; break;
				}
			}
			Server s = new Server(port, rtPort) { AiWait = aiWait, HouseURL = houseUrl, HouseApp = houseApp };
			s.Start();
			Console.WriteLine("http 127.0.0.1:{0} rt {1}", s.HttpPort, s.RtPort);
			string line;
			while ((line = Console.ReadLine()) != null) {
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 1 && w[0] == "quit")
					break;
				try {
					if (w.Length == 3 && w[0] == "voice")
						Console.WriteLine(s.SendVoice(int.Parse(w[1]), File.ReadAllBytes(w[2])) ? "sent" : "not connected");
					else if (w.Length > 0)
						Console.WriteLine("commands: voice RID FILE | quit");
				} catch (Exception e) {
					Console.WriteLine(e.Message);
				}
			}
			if (line == null)
				Thread.Sleep(Timeout.Infinite);
			s.Stop();
		}
	}
}

// The start of the game: does Unity's part (levels, frames, input) and prints what the screen shows.
//   dotnet run --project host -- [--server http://127.0.0.1:PORT] [--prefs FILE]
// --server is stored as PlayerPrefs "ServerURL" before the Intro level loads; --prefs names the
// PlayerPrefs file (default player.prefs). Commands, one a line on standard input, each answered
// by "ok ..." or "error ..." after what it prints:
//   wait SECONDS       run frames of 1/30 s for that much game time (real time: up to 5 s of it)
//   click NAME [N]     touch the button object NAME where it shows (N: the N-th of that name, from 0)
//   tap ROW COL        touch that board cell where it shows
//   touch X Y          touch a screen point, GUI coordinates (800 x 480, y down from the top)
//   type TEXT | cancel finish or cancel the open on-screen keyboard
//   key                press a key
//   show               level, texts, buttons, dialog, alarms, board, keyboard, sounds and URLs since last show
//   quit
using System;

namespace Host
{
	static class Program
	{
		static int Main(string[] args)
		{
			string server = null, prefs = "player.prefs";
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--server") server = args[++i];
				else if (args[i] == "--prefs") prefs = args[++i];
			}
			GameHost host = new GameHost();
			host.Start(server, prefs);
			string line;
			while (!host.Quit && !UnityEngine.EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				Console.WriteLine(host.Run(line));
			}
			return 0;
		}
	}
}

using System;
using UnityEngine;

namespace Host
{
	// Plays the game as Unity would, with no screen: the splash first, then one typed command a line (see README).
	public static class Program
	{
		public static int Main()
		{
			Player.Boot();
			string scene = Player.Scene;
			Console.WriteLine("[scene " + scene + "]");
			string line;
			while (!Player.Quit && (line = Console.ReadLine()) != null)
			{
				Console.Write(Player.Do(line));
				if (Player.Scene != scene) { scene = Player.Scene; Console.WriteLine("[scene " + scene + "]"); }
			}
			Engine.Quit();
			if (Player.Quit) Console.WriteLine("[quit]");
			return 0;
		}
	}
}

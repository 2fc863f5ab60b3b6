// The start: does the engine's part and no more. It builds the boot scene (the game's persistent
// Game object), runs frames, and raises the device's events for the plug-ins; the game's own code
// does the rest.
using System;
using System.Linq;
using SaveGame;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			new GameObject("Game").AddComponent<Game>();
			PlayerLoop.RunFrames(1);

			Console.WriteLine("== plug-ins ==");
			PluginsDemo.Run();

			Console.WriteLine("== save ==");
			Console.WriteLine("data folder: " + Application.persistentDataPath);
			Console.WriteLine("save loaded: " + SaveGameService.Instance.LoadUserData());
			Console.WriteLine("player name: " + Settings.Instance.PlayerName);
			Console.WriteLine("debug simulation: " + Settings.Instance.LocalSave.DebugSimulation + ", sound: " + Settings.Instance.LocalSave.IsSoundOn);
			var name = args.FirstOrDefault(a => a.StartsWith("name="));
			if (name != null)
			{
				Settings.Instance.PlayerNameChanged += n => Console.WriteLine("player name changed to " + n);
				Settings.Instance.PlayerName = name.Substring("name=".Length);
				SaveGameService.Instance.SaveUserData("host");
			}
			PlayerLoop.SendApplicationQuit();
			return 0;
		}
	}
}

using System;
using System.IO;
using UnityEngine;

// The start: builds a build's scene and plays it on typed commands (GameConsole).
public static class Program
{
	const string Usage = "usage: dotnet run --project play [-- [--facebook] [--build nook|amazon|fortumo|ouya] [--platform Android|IPhonePlayer] [--data FOLDER]]";

	public static int Main(string[] args)
	{
		bool facebook = false;
		for (int i = 0; i < args.Length; i++)
		{
			string value = i + 1 < args.Length ? args[i + 1] : "";
			RuntimePlatform platform;
			if (args[i] == "--facebook")
				facebook = true;
			else if (args[i] == "--build" && Scenes.SetBuild(value.ToLowerInvariant(), true))
				i++;
			else if (args[i] == "--build" && Array.IndexOf(new[] { "nook", "amazon", "fortumo", "ouya" }, value.ToLowerInvariant()) >= 0)
			{
				Console.WriteLine("--build " + value + ": GameState is not in the build yet, so its flag is not set");
				i++;
			}
			else if (args[i] == "--platform" && Enum.TryParse(value, true, out platform) && !char.IsDigit(value[0]))
			{
				Application.platform = platform;
				i++;
			}
			else if (args[i] == "--data" && value.Length > 0)
			{
				Engine.DataFolder = Path.GetFullPath(value);
				i++;
			}
			else
			{
				Console.WriteLine(Usage);
				return 2;
			}
		}
		if (facebook && !Scenes.SetBuild("facebook", true))
			Console.WriteLine("--facebook: GameState is not in the build yet, so its FACEBOOK flag is not set");
		Engine.LoadScene(facebook ? (Action)Scenes.Facebook : Scenes.Game);
		new GameConsole().Run(Console.In, Console.IsInputRedirected);
		return 0;
	}
}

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
			else if (args[i] == "--build" && value != "facebook" && Scenes.SetBuild(value.ToLowerInvariant(), true))
				i++;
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
		Scenes.SetBuild("facebook", facebook);
		Engine.LoadScene(facebook ? (Action)Scenes.Facebook : Scenes.Game);
		if (facebook && typeof(Extensions).Assembly.GetType("FacebookManager") == null)
		{
			Console.WriteLine("--facebook: FacebookManager is not in the build yet; its gameplay scene is loaded without the page's boot");
			Engine.LoadScene(Scenes.FacebookGameplay);
		}
		Engine.Frame();
		new GameConsole().Run(Console.In, Console.IsInputRedirected);
		return 0;
	}
}

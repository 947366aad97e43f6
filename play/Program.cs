/*
 * Main reads command-line flags that pick the build, platform, language, reported latest version
 * and data folder, then points the listed version-check hosts at a local version server. It loads
 * the Facebook or phone scene, runs one frame, and hands console input to GameConsole. From then
 * on, output goes through Collapsing, which prints each line once and counts repeats of the last
 * line instead of printing them again.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

// The start: builds a build's scene and plays it on typed commands (GameConsole).
public static class Program
{
	const string Usage = "usage: dotnet run --project play [-- [--facebook] [--build nook|amazon|fortumo|ouya] [--platform Android|IPhonePlayer] [--language English|French|German|Spanish] [--latest-version VERSION] [--data FOLDER]]";

	public static int Main(string[] args)
	{
		bool facebook = false;
		string latest = "1.4";
		for (int i = 0; i < args.Length; i++)
		{
			// A flag given as the last argument gets "", which fails its check and prints the
			// usage.
			string value = i + 1 < args.Length ? args[i + 1] : "";
			RuntimePlatform platform;
			SystemLanguage language;
			if (args[i] == "--facebook")
				facebook = true;
			else if (args[i] == "--build" && value != "facebook" && Scenes.SetBuild(value.ToLowerInvariant(), true))
				i++;
			else if (args[i] == "--platform" && Enum.TryParse(value, true, out platform) && !char.IsDigit(value[0]))
			{
				// Enum.TryParse also accepts numbers, so the digit check above rejects a value
				// like "11".
				Application.platform = platform;
				i++;
			}
			else if (args[i] == "--language" && Enum.TryParse(value, true, out language) && !char.IsDigit(value[0]))
			{
				Application.systemLanguage = language;
				i++;
			}
			else if (args[i] == "--latest-version" && value.Length > 0)
			{
				latest = value;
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
				// An unknown flag, or a known flag with a bad value, ends the program with exit
				// code 2.
				return 2;
			}
		}
		Scenes.SetBuild("facebook", facebook);
		// The hosts the title screens ask for the version (by build and platform) are the version server here.
		string versionServer = VersionServer.Start(latest);
		foreach (string host in new[] { "updates.example", "studio.example", "game-site.example" })
			Engine.Hosts[host] = versionServer;
		if (facebook)
			FacebookPage.Open(Scenes.FacebookPlayer);
		Engine.LoadScene(facebook ? (Action)Scenes.Facebook : Scenes.Game);
		Console.SetOut(new Collapsing(Console.Out));
		Engine.Frame();
		// Each command is echoed only when input is piped in.
		new GameConsole().Run(Console.In, Console.IsInputRedirected);
		Console.Out.Flush();
		return 0;
	}

	// Output where a line printed again and again (a script's log each frame) shows once, then how often it repeated.
	class Collapsing : TextWriter
	{
		readonly TextWriter output;
		readonly StringBuilder line = new StringBuilder();
		string last;
		int repeats;

		public Collapsing(TextWriter output)
		{
			this.output = output;
		}

		public override Encoding Encoding
		{
			get { return output.Encoding; }
		}

		public override void Write(char value)
		{
			// '\r' is dropped, so CRLF and LF lines compare equal.
			if (value == '\r')
				return;
			if (value != '\n')
			{
				line.Append(value);
				return;
			}
			string text = line.ToString();
			line.Clear();
			// For the lines A, A, A, B: A is printed, repeats reaches 2, then B's Flush prints the
			// count before B.
			if (text == last)
			{
				repeats++;
				return;
			}
			Flush();
			output.WriteLine(text);
			last = text;
		}

		public override void Flush()
		{
			if (repeats > 0)
				output.WriteLine("  (the line above " + repeats + " more times)");
			repeats = 0;
			output.Write(line.ToString());
			line.Clear();
			output.Flush();
		}
	}
}

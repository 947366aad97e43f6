using System;
using System.IO;
using UnityEngine;

// Each test starts on an empty engine world whose PlayerPrefs live in a temporary folder of its own; what a test
// does to the console's output is undone after it.
public abstract class EngineTest : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly TextWriter stdout = Console.Out;
	readonly GameConsole console = new GameConsole();
	// Where a test that reads what the game prints points the console (Console.SetOut).
	protected readonly StringWriter output = new StringWriter();

	protected EngineTest()
	{
		Engine.DataFolder = folder;
		Engine.Reset();
		// The game's popup queue is static: a popup another test left showing would hold this test's back.
		PopupQueue.clearQueue();
		PopupQueue.FireEventPopupRemoved();
	}

	// The console's commands, one after another; what they printed to output.
	protected string Type(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands)
			console.Execute(command);
		return output.ToString().Substring(from);
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Engine.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

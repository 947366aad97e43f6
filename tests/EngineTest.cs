using System;
using System.IO;
using UnityEngine;

// Each test starts on an empty engine world whose PlayerPrefs live in a temporary folder of its own; what a test
// does to the console's output is undone after it.
public abstract class EngineTest : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly TextWriter stdout = Console.Out;

	protected EngineTest()
	{
		Engine.DataFolder = folder;
		Engine.Reset();
		// The game's popup queue is static: a popup another test left showing would hold this test's back.
		PopupQueue.clearQueue();
		PopupQueue.FireEventPopupRemoved();
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Engine.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

using System;
using System.IO;
using UnityEngine;

// Each test starts on an empty engine world whose PlayerPrefs live in a temporary folder of its own; what a test
// does to the console's output is undone after it.
public abstract class EngineTest : IDisposable
{
	/// <summary>
	/// A random folder per test keeps each test's PlayerPrefs apart from every other's; Dispose
	/// deletes it.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	/// <summary>
	/// Taken at construction, before any test calls Console.SetOut, so Dispose can put the console
	/// back.
	/// </summary>
	readonly TextWriter stdout = Console.Out;
	readonly GameConsole console = new GameConsole();
	// Where a test that reads what the game prints points the console (Console.SetOut).
	protected readonly StringWriter output = new StringWriter();
	PlatformPiece swipedAt;
	int swipedFrame;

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
		// Only text printed from here on is returned; what earlier calls printed stays in output
		// but is cut off.
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands)
			console.Execute(command);
		return output.ToString().Substring(from);
	}

	// Plays on for seconds as a player does: a swipe at each turn once inside its trigger, up or down before a wide obstacle.
	protected void Drive(float seconds)
	{
		// Thirty frames to a second of play: Drive(2f) steps 60 frames.
		for (int frame = 0; frame < seconds * 30f; frame++)
		{
			Engine.Frame();
			PlatformPiece piece = GameWorld.Instance.GetNearestPlatformToPlayer();
			for (int i = 0; piece != null && i < 3; i++, piece = piece.NextPiece)
			{
				if (piece.LeftPiece != null || piece.RightPiece != null)
				{
					// A turn closer than 10 units ahead is swiped once; the same piece is swiped
					// again only after 30 more frames, not on every frame.
					if (piece.transform.position.z < 10f && (piece != swipedAt || Time.frameCount > swipedFrame + 30))
					{
						swipedAt = piece;
						swipedFrame = Time.frameCount;
						Type(piece.LeftPiece != null ? "swipe left" : "swipe right");
					}
					// Nothing past a turn is looked at, and never more than 3 pieces ahead.
					break;
				}
				foreach (BoxCollider box in piece.BoxColliders)
				{
					Bounds b = box.bounds;
					// A collider reaching past both x = -2 and x = 2 spans the track. The
					// look-ahead grows with speed: 4 units at SpeedRatio 0, 10 at 1. Its bottom
					// above 0.9 is swiped under, lower is jumped.
					if (box.enabled && b.min.x < -2f && b.max.x > 2f && b.min.z > 0.5f && b.min.z < 4f + 6f * GameWorld.SpeedRatio)
						Type(b.min.y > 0.9f ? "swipe down" : "swipe up");
				}
			}
		}
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Engine.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

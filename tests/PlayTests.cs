/*
 * Loads the game scene and checks its camera, audio listener, two music sources and starting menu
 * panel. It then feeds the console a typed script and checks the echoed lines, the time taken and
 * the quit request.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: its scene builder loads and the console runs commands on it.
public class PlayTests : EngineTest
{
	[Fact]
	public void TheGameSceneLoadsAndTheConsoleWaitsShowsTheScreenAndQuits()
	{
		Engine.LoadScene(Scenes.Game);
		Assert.NotNull(Camera.main);
		Assert.NotNull(GameObject.FindGameObjectWithTag("AudioListener"));
		Assert.Equal(2, GameObject.Find("Music Player").GetComponents<AudioSource>().Length);
		Assert.Equal("MainMenuPanel", UIPanelManager.instance.CurrentPanel.name);

		StringWriter output = new StringWriter();
		Console.SetOut(output);
		float start = Time.realtimeSinceStartup;
		// The script runs only until quit. The elapsed time must fit wait 1 alone (1 to 1.2 s),
		// and the trailing wait 5 must never be echoed.
		new GameConsole().Run(new StringReader("wait 1\nscreen\nquit\nwait 5\n"), true);

		Assert.InRange(Time.realtimeSinceStartup - start, 1f, 1.2f);
		Assert.True(Application.quitRequested);
		string[] lines = output.ToString().Split(Environment.NewLine);
		Assert.Equal("> wait 1", lines[0]);
		// The screen command prints its panel line directly after the echoed prompt.
		Assert.Equal("Panel: MainMenuPanel", lines[Array.IndexOf(lines, "> screen") + 1]);
		Assert.Contains("> quit", lines);
		Assert.DoesNotContain("> wait 5", lines);
	}
}

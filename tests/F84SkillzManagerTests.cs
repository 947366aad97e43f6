/*
 * Checks the match manager against the shared game state. Outside a match it reports the saved
 * level and power-up levels and allows consumables. Two matches begun with the same id, "1234",
 * give the same random draws in the same order. The scene needs only the tagged audio listener
 * with its music manager, plus a panel manager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class F84SkillzManagerTests : EngineTest
{
	[Fact]
	public void OwnLevelsOutsideAMatchAndTheSameTrackInTwoMatches()
	{
		Engine.LoadScene(() =>
		{
			GameObject listener = new GameObject("AudioListener");
			listener.tag = "AudioListener";
			listener.AddComponent<AudioSource>();
			listener.AddComponent<MusicManager>();
			new GameObject("PanelManager").AddComponent<UIPanelManager>();
		});
		GameState.Instance.CurrentLevel = 7;
		GameState.Instance.CoinMagnetLevel = 3;
		GameState.Instance.BoostLevel = 10;
		F84SkillzManager skillz = F84SkillzManager.instance;
		Assert.False(skillz.inGame);
		Assert.True(skillz.consumablesAllowed);
		Assert.Equal(7, skillz.getPlayerLevel());
		Assert.Equal(3, skillz.CoinMagnetLevel);
		Assert.Equal(10, skillz.BoostLevel);
		Assert.Equal(0, skillz.MegaCoinLevel);
		
		skillz.OnMatchWillBegin("1234");
		Assert.True(skillz.inGame);
		Assert.False(skillz.consumablesAllowed);
		int[] first = Enumerable.Range(0, 50).Select(i => skillz.RandomRange(0, 3)).ToArray();
		float firstFloat = skillz.RandomRange(0.0f, 1.0f);
		skillz.finishMatch();
		Assert.False(skillz.inGame);
		
		skillz.OnMatchWillBegin("1234");
		Assert.Equal(first, Enumerable.Range(0, 50).Select(i => skillz.RandomRange(0, 3)).ToArray());
		Assert.Equal(firstFloat, skillz.RandomRange(0.0f, 1.0f));
		// The 50 draws from RandomRange(0, 3) cover 0, 1 and 2 and nothing else, so the upper
		// bound 3 is never drawn.
		Assert.Equal(new[] { 0, 1, 2 }, first.Distinct().OrderBy(n => n));
		skillz.abortMatch(false);
		// Aborting the match leaves the saved level at 7, as it was before either match.
		Assert.Equal(7, skillz.getPlayerLevel());
	}
}

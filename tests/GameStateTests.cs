/*
 * Checks GameState as the save layer. Values written to the mem card come back in a new instance
 * after Engine.Reset. A fresh save holds the starting level, character and flag. Objectives earned
 * are listed per run, between start-of-game events.
 */
using UnityEngine;
using Xunit;

public class GameStateTests : EngineTest
{
	[Fact]
	public void AFreshGameStateReadsWhatTheLastOneWrote()
	{
		GameState saved = GameState.Instance;
		// 12345678901 is past the int range, so coins must survive as a long.
		saved.Coins = 12345678901L;
		saved.GrubCount = 7;
		saved.CurrentFlag = GameState.SaveKey.FlagCanada;
		saved.SetGearAtIndex(1, StoreItem.Gear.Kayak);
		saved.MusicVolume = 0.25f;
		saved.ZenModeActive = true;
		saved.FSReferenceString = "GearKayak";
		saved.WriteSaveDataToMemCard();
		Engine.Reset();

		GameState loaded = GameState.Instance;
		Assert.NotSame(saved, loaded);
		Assert.Equal(12345678901L, loaded.Coins);
		Assert.Equal(7, loaded.GrubCount);
		Assert.Equal(GameState.SaveKey.FlagCanada, loaded.CurrentFlag);
		Assert.True(loaded.IsGearEquipped(StoreItem.Gear.Kayak));
		Assert.Equal(0.25f, loaded.MusicVolume);
		Assert.True(loaded.ZenModeActive);
		Assert.Equal("GearKayak", loaded.FSReferenceString);
		// The flash sale start and the last reward time were never set, so both read back as null.
		Assert.Null(loaded.FSStartTime);
		Assert.Null(loaded.DRLastRewardTime);
	}

	[Fact]
	public void ANewPlayerStartsAtLevelOneWithTheDefaultCharacterAndFlag()
	{
		GameState gameState = GameState.Instance;
		Assert.Equal(1, gameState.CurrentLevel);
		Assert.Equal(84, (int)gameState.CurrentFlag);
		Assert.True(gameState.GetBool(GameState.SaveKey.Character0));
		Assert.Equal(StoreItem.Gear.DefaultGear, gameState.GetGearAtIndex(0));
	}

	[Fact]
	public void TheObjectivesEarnedInARunAreListedForThatRun()
	{
		GameState gameState = GameState.Instance;
		gameState.SetIsObjectiveEarned(GameState.SaveKey.Jump, true);
		// Jump was earned before the run began, so earning it again adds nothing. The repeated
		// first single-run key counts once, which leaves only SingleScore0 listed.
		GameState.FireEventStartNewGame();
		gameState.SetIsObjectiveEarned(SingleRunObjectiveKeys.First, true);
		gameState.SetIsObjectiveEarned(GameState.SaveKey.Jump, true);
		gameState.SetIsObjectiveEarned(SingleRunObjectiveKeys.First, true);

		Assert.Equal(new[] { GameState.SaveKey.SingleScore0 }, gameState.ObjectivesLastEarned);
		Assert.True(gameState.GetIsObjectiveEarned((GameState.SaveKey)29));
		Assert.Equal("Trail Rookie", gameState.GetObjectiveTitle(gameState.ObjectivesLastEarned[0]));
		Assert.Equal(GameState.SaveKey.SingleScore1, gameState.GetNextObjective());
		GameState.FireEventStartNewGame();
		// The next start-of-game event empties the list.
		Assert.Empty(gameState.ObjectivesLastEarned);
	}
}

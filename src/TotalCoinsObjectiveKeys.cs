// The first of the total-coins objectives (TotalCoins0..3).
public static class TotalCoinsObjectiveKeys
{
	public const GameState.SaveKey First = GameState.SaveKey.TotalCoins0;
}

// The first of the single-run score objectives (SingleScore0..6).
public static class SingleRunObjectiveKeys
{
	public const GameState.SaveKey First = GameState.SaveKey.SingleScore0;
}

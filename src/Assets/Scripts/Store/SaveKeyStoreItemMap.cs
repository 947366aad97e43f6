// Between a piece of gear and the save key that says it is owned.
public static class SaveKeyStoreItemMap
{
	public static GameState.SaveKey GetSaveKeyByGear(StoreItem.Gear gear)
	{
		return gear == StoreItem.Gear.DefaultGear ? GameState.SaveKey.ObjectiveNone : GameState.SaveKey.GearCoinCounter + (int)gear - 1;
	}
	
	public static StoreItem.Gear GetGearBySaveKey(GameState.SaveKey key)
	{
		if(key < GameState.SaveKey.GearCoinCounter || key > GameState.SaveKey.GearRib)
		{
			return StoreItem.Gear.DefaultGear;
		}
		return (StoreItem.Gear)(key - GameState.SaveKey.GearCoinCounter + 1);
	}
}

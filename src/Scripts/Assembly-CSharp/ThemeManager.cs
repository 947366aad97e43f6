// The themes, index for index with GameWorld.Environment; Etc is their count, and Rainforest
// (the forest) is the one whose pools live in the main scene.
public static class ThemeManager
{
	public enum Theme
	{
		Rainforest,
		Sahara,
		Jungle,
		Patagonia,
		Swamp,
		Etc
	}
}

// Stand-in for EZ GUI's AutoSpriteBase (AnBSoft plug-in): a sprite with named states, each with its animation.
public abstract class AutoSpriteBase : SpriteRoot
{
	public UVAnimation[] animations = new UVAnimation[0];

	protected int curAnimIndex;

	public void SetState(int index)
	{
		curAnimIndex = index;
	}
}

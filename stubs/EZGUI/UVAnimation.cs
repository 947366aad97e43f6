// Stand-in for EZ GUI's UVAnimation (AnBSoft plug-in): a sprite state's frame animation; there is no art, so it has no frames.
public class UVAnimation
{
	public int GetFrameCount()
	{
		return 0;
	}
}

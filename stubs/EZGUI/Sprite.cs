// Stand-in for EZ GUI's Sprite (AnBSoft plug-in): a plain sprite; all it has is SpriteRoot's.
public class Sprite : SpriteRoot
{
}

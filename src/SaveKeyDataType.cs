// How a purchase's save key is stored on the game server: a count or owned.
public enum SaveKeyDataType
{
	Bool,
	Int
}

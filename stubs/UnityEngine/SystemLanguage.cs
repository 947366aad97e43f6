// Stand-in for UnityEngine.SystemLanguage (Unity engine): the device's language; the string table has English and French,
// and a device in another (German, Spanish) is shown English.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English, French, German, Spanish
	}
}

using System.Text;

// RC4 as the game server speaks it: one char per byte (the low 8 bits), the same call encrypts
// and decrypts; texts travel as two lowercase hex digits a char.
public class RC4
{
	private string key;
	private string data;
	
	public RC4(string key, string data)
	{
		this.key = key;
		this.data = data;
	}
	
	public string EnDeCrypt()
	{
		int[] s = new int[256];
		for(int i = 0; i < 256; i++)
		{
			s[i] = i;
		}
		for(int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + (key[i % key.Length] & 0xFF)) & 0xFF;
			int t = s[i];
			s[i] = s[j];
			s[j] = t;
		}
		StringBuilder result = new StringBuilder(data.Length);
		for(int n = 0, i = 0, j = 0; n < data.Length; n++)
		{
			i = (i + 1) & 0xFF;
			j = (j + s[i]) & 0xFF;
			int t = s[i];
			s[i] = s[j];
			s[j] = t;
			result.Append((char)((data[n] & 0xFF) ^ s[(s[i] + s[j]) & 0xFF]));
		}
		return result.ToString();
	}
	
	public static string StrToHexStr(string str)
	{
		StringBuilder hex = new StringBuilder(str.Length * 2);
		foreach(char c in str)
		{
			hex.Append(((int)c & 0xFF).ToString("x2"));
		}
		return hex.ToString();
	}
	
	public static string HexStrToStr(string hexStr)
	{
		StringBuilder str = new StringBuilder(hexStr.Length / 2);
		for(int i = 0; i + 1 < hexStr.Length; i += 2)
		{
			str.Append((char)System.Convert.ToInt32(hexStr.Substring(i, 2), 16));
		}
		return str.ToString();
	}
}

/*
 * Checks the cipher against a fixed key and plaintext, then round-trips a JSON profile through its
 * hex encoding, upper-cased.
 */
using Xunit;

public class RC4Tests
{
	[Fact]
	public void PageProfileDecodesAsFacebookManagerReadsIt()
	{
		Assert.Equal("bbf316e8d940af0ad3", RC4.StrToHexStr(new RC4("Key", "Plaintext").EnDeCrypt()));
		
		string profile = "{\"player\":{\"id\":\"12\",\"facebook_id\":\"100042\",\"name\":\"Jos\u00c3\u00a9\",\"score\":\"51200\"}}";
		string hex = RC4.StrToHexStr(new RC4("RC4_KEY_PLACEHOLDER", profile).EnDeCrypt());
		// Each character becomes two hex digits; the non-ASCII name must survive too.
		Assert.Equal(profile.Length * 2, hex.Length);
		Assert.Equal(profile, new RC4("RC4_KEY_PLACEHOLDER", RC4.HexStrToStr(hex.ToUpperInvariant())).EnDeCrypt());
	}
}

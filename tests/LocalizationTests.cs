/*
 * A label's object name is its localization key. After one frame its SpriteText holds the English
 * text for that key.
 */
using UnityEngine;
using Xunit;

public class LocalizationTests : EngineTest
{
	[Fact]
	public void SpriteTextNamedByKeyShowsEnglishText()
	{
		SpriteText text = null;
		Engine.LoadScene(() =>
		{
			GameObject label = new GameObject("Generic.LongestRun");
			text = label.AddComponent<SpriteText>();
			label.AddComponent<SpriteTextLocalization>();
		});
		Engine.Frame();
		Assert.Equal("Longest Run", text.Text);
	}
}

/*
 * Checks the game's array helpers: each returns its result as another array and leaves the input
 * as it was, except that removing an absent item returns the input itself.
 */
using UnityEngine;
using Xunit;

// The array edits the game's lists of pieces and items use (src/Assets/Scripts/Extensions.cs).
public class ExtensionsTests : EngineTest
{
	[Fact]
	public void AddPutsTheItemAtTheEndOfANewArray()
	{
		int[] original = { 1, 2 };
		Assert.Equal(new[] { 1, 2, 3 }, original.AddItemToArray(3));
		Assert.Equal(new[] { 1, 2 }, original);
		Assert.Equal(new[] { "a" }, new string[0].AddItemToArray("a"));
	}

	[Fact]
	public void InsertPutsTheItemAtTheIndex()
	{
		int[] original = { 1, 2, 3 };
		Assert.Equal(new[] { 0, 1, 2, 3 }, original.InsertItemToArray(0, 0));
		Assert.Equal(new[] { 1, 9, 2, 3 }, original.InsertItemToArray(1, 9));
		// An index equal to the length, 3 here, appends the item.
		Assert.Equal(new[] { 1, 2, 3, 4 }, original.InsertItemToArray(3, 4));
	}

	[Fact]
	public void RemoveTakesTheItemOutOrGivesBackTheOriginal()
	{
		string[] original = { "a", "b", "c" };
		Assert.Equal(new[] { "a", "c" }, original.RemoveItemFromArray("b"));
		Assert.Equal(new[] { "b", "c" }, original.RemoveItemFromArray("a"));
		Assert.Equal(new[] { "a", "b" }, original.RemoveItemFromArray("c"));
		Assert.Same(original, original.RemoveItemFromArray("z"));
		// Every match is removed, not just the first: both "b" items go and only "a" is left.
		Assert.Equal(new[] { "a" }, new[] { "b", "a", "b" }.RemoveItemFromArray("b"));
	}
}

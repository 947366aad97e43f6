/*
 * Tests the pool component on a one-piece prefab. Spawning from an empty pool makes new copies.
 * Recycling parks a copy inactive under CacheTransform in PrefabQueue, and the next Spawn hands
 * that same copy back with its children and colliders re-enabled. Initialize with the bake flag
 * keeps its pre-made copies in InitialObjects, so an instantiated copy of the pool's object starts
 * with them queued. Without the flag, the copies go straight to the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The pools of track pieces, scenery and power-ups (src/Scripts/Assembly-CSharp/PrefabCache.cs) as GameWorld, CacheBaker
// and BackgroundLoader use them.
public class PrefabCacheTests : EngineTest
{
	PrefabCache cache;
	GameObject prefab;

	// A cache of a piece with a collider and rails (a child GameWorld hides).
	void Load()
	{
		// Every test calls Load first, because cache and prefab are only assigned inside the scene
		// builder.
		Engine.LoadScene(() =>
		{
			GameObject piece = new GameObject("Piece");
			new GameObject("Box").AddComponent<BoxCollider>().transform.parent = piece.transform;
			new GameObject("Rails").transform.parent = piece.transform;
			prefab = Engine.MakePrefab(piece);
			cache = new GameObject("Cache").AddComponent<PrefabCache>();
			cache.Prefab = prefab;
		});
	}

	[Fact]
	public void AnEmptyPoolMakesCopiesAndARecycledOneComesBackWhole()
	{
		Load();
		GameObject first = cache.Spawn(), second = cache.Spawn();
		// The collider is disabled and the rails hidden so the next Spawn can be seen restoring
		// both.
		first.transform.Find("Box").GetComponent<BoxCollider>().enabled = false;
		first.transform.Find("Rails").gameObject.SetActiveRecursively(false);
		cache.Recycle(first);

		Assert.NotSame(first, second);
		Assert.Same(cache.CacheTransform, first.transform.parent);
		Assert.False(first.activeSelf);
		Assert.Equal(new[] { first }, cache.PrefabQueue);
		Assert.Same(first, cache.Spawn());
		Assert.True(first.activeSelf);
		Assert.True(first.transform.Find("Rails").gameObject.activeSelf);
		Assert.True(first.transform.Find("Box").GetComponent<BoxCollider>().enabled);
		Assert.Empty(cache.PrefabQueue);
	}

	[Fact]
	public void ABakedPoolKeepsItsCopiesSoThatACopyOfThePoolStartsWithThem()
	{
		Load();
		cache.Initialize(prefab, 3, true);
		// The copy is made after baking; its queue must hold three objects parented to the copy
		// itself, not the original.
		PrefabCache copy = (Object.Instantiate(cache.gameObject) as GameObject).GetComponent<PrefabCache>();
		PrefabCache unbaked = new GameObject("Unbaked").AddComponent<PrefabCache>();
		unbaked.Initialize(prefab, 2, false);

		Assert.Equal(3, cache.InitialObjects.Count);
		Assert.All(cache.InitialObjects, go => Assert.False(go.activeSelf));
		Assert.Equal(3, copy.PrefabQueue.Count);
		Assert.All(copy.PrefabQueue, go => Assert.Same(copy.transform, go.transform.parent));
		Assert.Equal(2, unbaked.PrefabQueue.Count);
		// InitialObjects may be null on an unbaked pool, so null is treated as empty.
		Assert.Empty(unbaked.InitialObjects ?? new List<GameObject>());
	}
}

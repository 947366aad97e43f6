/*
 * Drives CollectibleSpawner in a scene built by Load: the tests spawn coins, recycle them or force
 * a cleanup, then check which object comes back, its parent queue, its position, its collider and
 * the spawner's list of coins made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The coin pools as GameWorld uses them: Spawn for each coin of a run, Recycle when one is collected or left behind,
// ForceCleanup at a new game (src/Assets/Scripts/CollectibleSpawner.cs).
public class CollectibleSpawnerTests : EngineTest
{
	CollectibleSpawner spawner;

	public CollectibleSpawnerTests()
	{
		// The colour count is static, so a value set by one test would carry into the next; each
		// test starts at one colour, where every spawn is yellow.
		CollectibleSpawner.CurrentColorCount = 1;
	}

	// A coin prefab: Collectible, its hover animation, a trigger collider.
	static GameObject Coin(string name, Collectible.Type type)
	{
		GameObject coin = new GameObject(name);
		Collectible collectible = coin.AddComponent<Collectible>();
		collectible.CollectibleType = type;
		collectible.HoverAnimation = coin.AddComponent<Animation>();
		coin.AddComponent<BoxCollider>().isTrigger = true;
		return coin;
	}

	// The spawner with its three queue objects and prefabs; yellowCoins coins pre-made in the yellow pool.
	void Load(int yellowCoins)
	{
		Engine.LoadScene(() =>
		{
			spawner = new GameObject("CollectibleSpawner").AddComponent<CollectibleSpawner>();
			for (int i = 0; i < 3; i++)
				spawner.queueTransforms[i] = new GameObject("Queue" + i).transform;
			spawner.YellowPrefab = Engine.MakePrefab(Coin("YellowCoin", Collectible.Type.Yellow));
			spawner.RedPrefab = Engine.MakePrefab(Coin("RedCoin", Collectible.Type.Red));
			spawner.BluePrefab = Engine.MakePrefab(Coin("BlueCoin", Collectible.Type.Blue));
			spawner.collectibleList = new List<GameObject>();
			spawner.initialYellowList = new List<GameObject>();
			spawner.initialRedList = new List<GameObject>();
			spawner.initialBlueList = new List<GameObject>();
			for (int i = 0; i < yellowCoins; i++)
			{
				GameObject coin = Coin("Pooled" + i, Collectible.Type.Yellow);
				// Parent and CacheTransform are set as for a coin waiting in the yellow queue, so
				// Spawn can hand it out as a pooled coin.
				coin.transform.parent = spawner.queueTransforms[0];
				coin.GetComponent<Collectible>().CacheTransform = spawner.queueTransforms[0];
				spawner.initialYellowList.Add(coin);
				spawner.collectibleList.Add(coin);
			}
		});
	}

	[Fact]
	public void SpawnTakesThePooledCoinsInOrderThenMakesNewOnes()
	{
		Load(2);
		// The two pooled coins come out in list order; the third spawn finds the pool empty,
		// instantiates the yellow prefab (hence the "(Clone)" suffix), adds it to collectibleList
		// and points it at queue 0.
		Assert.Equal("Pooled0", spawner.Spawn().name);
		Assert.Equal("Pooled1", spawner.Spawn().name);
		GameObject made = spawner.Spawn();
		Assert.Equal("YellowCoin(Clone)", made.name);
		Assert.Contains(made, spawner.collectibleList);
		Assert.Same(spawner.queueTransforms[0], made.GetComponent<Collectible>().CacheTransform);
		Assert.True(made.GetComponent<Collectible>().CollectibleCollider.enabled);
	}

	[Fact]
	public void ARecycledCoinWaitsOffScreenWithoutItsColliderAndIsSpawnedAgain()
	{
		Load(0);
		GameObject coin = spawner.Spawn();
		Collectible collectible = coin.GetComponent<Collectible>();
		collectible.IsMagnetized = true;
		spawner.Recycle(coin);
		Assert.Same(spawner.queueTransforms[0], coin.transform.parent);
		// A recycled coin is parked off screen, at x between 1000 and 2000 with z equal to -x.
		Assert.InRange(coin.transform.position.x, 1000f, 2000f);
		Assert.Equal(-coin.transform.position.x, coin.transform.position.z);
		Assert.False(collectible.CollectibleCollider.enabled);
		Assert.False(collectible.HoverAnimation.enabled);
		Assert.False(collectible.IsMagnetized);

		// The same object comes back with its collider on again, and collectibleList still holds
		// it once, not twice.
		Assert.Same(coin, spawner.Spawn());
		Assert.True(collectible.CollectibleCollider.enabled);
		Assert.Single(spawner.collectibleList);
	}

	[Fact]
	public void WithThreeColoursTheCoinsTakeTurnsAndGoBackToTheirOwnPools()
	{
		Load(0);
		// With three colours the spawns cycle yellow, red, blue, yellow; the fifth spawn falls on
		// red again, so it takes the recycled red coin from queue 1.
		CollectibleSpawner.CurrentColorCount = 3;
		GameObject[] coins = { spawner.Spawn(), spawner.Spawn(), spawner.Spawn(), spawner.Spawn() };
		Assert.Equal(new[] { "YellowCoin(Clone)", "RedCoin(Clone)", "BlueCoin(Clone)", "YellowCoin(Clone)" }, Array.ConvertAll(coins, c => c.name));
		spawner.Recycle(coins[1]);
		Assert.Same(spawner.queueTransforms[1], coins[1].transform.parent);
		Assert.Same(coins[1], spawner.Spawn());
	}

	[Fact]
	public void ForceCleanupRecyclesOnlyTheMagnetizedCoins()
	{
		Load(0);
		GameObject pulled = spawner.Spawn(), resting = spawner.Spawn();
		pulled.GetComponent<Collectible>().IsMagnetized = true;
		// Only the magnetized coin loses its collider; the resting one stays live, and the next
		// spawn returns the cleaned-up coin from the pool.
		spawner.ForceCleanup();
		Assert.False(pulled.GetComponent<Collectible>().CollectibleCollider.enabled);
		Assert.True(resting.GetComponent<Collectible>().CollectibleCollider.enabled);
		Assert.Same(pulled, spawner.Spawn());
	}
}

using UnityEngine;
using System.Collections.Generic;

// A pool of copies of one prefab, parked inactive under the cache's object. Spawn hands a copy out active and whole
// again (every child shown, every collider on, as the prefab made it), making a new one when the pool is empty;
// Recycle parks it again.
public class PrefabCache : MonoBehaviour
{
	public GameObject Prefab;
	// The copies made beforehand (a baked cache keeps them in its scene); the pool starts from them.
	public List<GameObject> InitialObjects;

	private Queue<GameObject> prefabQueue;
	private int usedCount;
	private int maxUsedCount;

	public Queue<GameObject> PrefabQueue
	{
		get
		{
			if (prefabQueue == null)
			{
				prefabQueue = new Queue<GameObject>(InitialObjects ?? new List<GameObject>());
			}
			return prefabQueue;
		}
	}

	public Transform CacheTransform
	{
		get { return transform; }
	}

	// Makes initialSize copies of prefab; a baked cache also keeps them as its InitialObjects.
	public void Initialize(GameObject prefab, int initialSize, bool isBaked)
	{
		Prefab = prefab;
		prefabQueue = new Queue<GameObject>();
		for (int i = 0; i < initialSize; i++)
		{
			GameObject copy = Instantiate(prefab) as GameObject;
			Park(copy);
			prefabQueue.Enqueue(copy);
		}
		if (isBaked)
		{
			InitialObjects = new List<GameObject>(prefabQueue);
		}
	}

	public GameObject Spawn()
	{
		usedCount++;
		if (usedCount > maxUsedCount)
		{
			maxUsedCount = usedCount;
		}
		GameObject spawned = PrefabQueue.Count > 0 ? prefabQueue.Dequeue() : Instantiate(Prefab) as GameObject;
		spawned.SetActiveRecursively(true);
		foreach (Collider spawnedCollider in spawned.GetComponentsInChildren<Collider>())
		{
			spawnedCollider.enabled = true;
		}
		return spawned;
	}

	public void Recycle(GameObject recycled)
	{
		usedCount--;
		Park(recycled);
		PrefabQueue.Enqueue(recycled);
	}

	public void PrintQueueStats()
	{
		Debug.Log(name + ":" + maxUsedCount + "/" + (InitialObjects == null ? 0 : InitialObjects.Count));
	}

	private void Park(GameObject parked)
	{
		parked.transform.parent = CacheTransform;
		parked.SetActiveRecursively(false);
	}
}

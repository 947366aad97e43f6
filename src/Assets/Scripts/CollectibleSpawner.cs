/*
 * Hands out pooled collectibles, cycling through up to three colors, and takes them back for
 * reuse. Awake builds one queue per color from the inspector lists. Spawn takes an object from the
 * current color's queue, or instantiates one and records it in collectibleList when that queue is
 * empty. Recycle stops an object's hover, returns it to its queue and parks it far away with its
 * collider off. ForceCleanup recycles each magnetized object in collectibleList. Only yellow
 * objects count toward the peak that PrintQueueStats logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectibleSpawner : MonoBehaviour
{
    #region Constants

    const int InitialYellowSize = 128;
    const int InitialRedSize = 64;
    const int InitialBlueSize = 42;

    #endregion

    #region Inspector Variables

    public Transform[] queueTransforms = new Transform[3];
    public GameObject YellowPrefab;
    public GameObject RedPrefab;
    public GameObject BluePrefab;

    #endregion

    #region Member Fields

    Queue<GameObject> yellowQueue;
    Queue<GameObject> redQueue;
    Queue<GameObject> blueQueue;
    public List<GameObject> collectibleList;
    public List<GameObject> initialYellowList;
    public List<GameObject> initialRedList;
    public List<GameObject> initialBlueList;

    int colorIndex;
    public Transform spawnerTransform;

    int maxGameObjectsUsed;
    int currentGameObjectsUsed;

    #endregion

    #region Member Properties

    /// <summary>
    /// Spawn uses colors 0 up to this count minus one, shared by all spawners; a count of 2 gives
    /// yellow, red, yellow, red.
    /// </summary>
    static int currentColorCount = 1;

    public static int CurrentColorCount {
        set {
            currentColorCount = value;
        }
    }

    #endregion

    #region Unity Functions

    void Start ()
    {
    }

    void Awake()
    {
        // The queues are built only when the yellow list is set, and Spawn and Recycle both rely
        // on them.
        if (initialYellowList != null)
        {
            yellowQueue = new Queue<GameObject>(initialYellowList);
            redQueue = new Queue<GameObject>(initialRedList);
            blueQueue = new Queue<GameObject>(initialBlueList);
        }

        maxGameObjectsUsed = 0;
        currentGameObjectsUsed = 0;
    }

    #endregion

    #region Public Functions

    public GameObject Spawn()
    {
        GameObject gameObj = null;

        Queue<GameObject> collectibleQueue = null;
        GameObject newCollectibleGameObject = null;

        // Resets the index first in case CurrentColorCount shrank since the last call, for example
        // from 3 to 1 while colorIndex was 2.
        if (colorIndex >= currentColorCount) {
            colorIndex = 0;
        }

        switch (colorIndex) {
            case 0:
                // Tracks yellow objects in use and their peak, which PrintQueueStats shows beside
                // InitialYellowSize.
                currentGameObjectsUsed++;
                if (maxGameObjectsUsed < currentGameObjectsUsed) {
                    maxGameObjectsUsed = currentGameObjectsUsed;
                }
                collectibleQueue = yellowQueue;
                newCollectibleGameObject = YellowPrefab;
                break;
            case 1:
                collectibleQueue = redQueue;
                newCollectibleGameObject = RedPrefab;
                break;
            case 2:
                collectibleQueue = blueQueue;
                newCollectibleGameObject = BluePrefab;
                break;
        }

        if (collectibleQueue.Count == 0) {
            gameObj = Instantiate(newCollectibleGameObject) as GameObject;
            collectibleList.Add(gameObj);
            Collectible collectible = gameObj.GetComponent<Collectible>();
            // A new object learns which holder it joins when magnetized, indexed by its color.
            collectible.CacheTransform = queueTransforms[colorIndex];
        }
        else {
            gameObj = collectibleQueue.Dequeue();
            Collectible collectible = gameObj.GetComponent<Collectible>();
            // Recycle turned the collider off, so a reused object needs it back on to be collected
            // again.
            collectible.CollectibleCollider.enabled = true;
        }

        colorIndex++;

        if (colorIndex >= currentColorCount) {
            colorIndex = 0;
        }

        return gameObj;
    }

    public void Recycle (GameObject obj)
    {
        Collectible collectible = obj.GetComponent<Collectible>();

        collectible.HoverAnimation.Stop();
        collectible.HoverAnimation.enabled = false;

        Collectible.Type collectibleType = collectible.CollectibleType;

        switch (collectibleType) {
            case Collectible.Type.Yellow:
                currentGameObjectsUsed--;
                yellowQueue.Enqueue(obj);
                break;
            case Collectible.Type.Red:
                redQueue.Enqueue(obj);
                break;
            case Collectible.Type.Blue:
                blueQueue.Enqueue(obj);
                break;
        }

        collectible.IsMagnetized = false;

        // The enum values 0 to 2 index queueTransforms, matching the color indices that Spawn
        // uses.
        obj.transform.parent = queueTransforms[(int)collectibleType];

        // A random offset from 1000 to 2000, for example 1500, parks the object at (1500, 1500,
        // -1500).
        float offScreenDistance = Random.Range(1000f, 2000f);
        obj.transform.position = new Vector3(offScreenDistance, offScreenDistance, -offScreenDistance);
        collectible.CollectibleCollider.enabled = false;
    }

    public void ForceCleanup ()
    {
        foreach (GameObject collectibleGameObject in collectibleList)
        {
            Collectible collectible = collectibleGameObject.GetComponent<Collectible>();
            // Recycle does not change collectibleList, so recycling while iterating over it is
            // allowed.
            if(collectible.IsMagnetized) {
                Recycle(collectibleGameObject);
            }
        }
    }

    public void PrintQueueStats ()
    {
        Debug.Log("CollectibleSpawner:" + maxGameObjectsUsed + "/" + InitialYellowSize);
    }

    #endregion
}

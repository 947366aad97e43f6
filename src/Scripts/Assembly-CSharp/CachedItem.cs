using UnityEngine;

public class CachedItem : MonoBehaviour {

    /// <summary>
    /// The prefabcache this item is referenced too
    /// </summary>
    public PrefabCache ParentCache;
    /// <summary>
    /// Reference to the transform
    /// </summary>
    public Transform ItemTransform;

    /// <summary>
    /// Setup a reference to the transform
    /// </summary>
	public void Awake () {
        ItemTransform = transform;
	}
}

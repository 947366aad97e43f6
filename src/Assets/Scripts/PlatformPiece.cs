using UnityEngine;
using System.Collections.Generic;

// One piece of track: what its prefab holds (its type, connection points, the colliders that end a run, the bridge,
// the mine-cart rails, a breakable obstacle) and, while it is out of its pool, its place in the track GameWorld links
// up, the power-up, scenery and distance markers on it.
public class PlatformPiece : MonoBehaviour
{
	public enum PlatformType
	{
		Straight,
		StraightNoCoins,
		CornerLeft,
		CornerRight,
		Intersection,
		Jump,
		Gap,
		SlideAndJump,
		Stampede,
		LedgeLeft,
		LedgeRight,
		Incline,
		InclineLedgeLeft,
		InclineLedgeRight,
		Divider,
		BaseJumpStraight
	}

	public PlatformType PieceType;
	// [0] is where the piece is entered, the others where it is left (an intersection: left, then right).
	public Transform[] ConnectionTransforms;
	// The colliders that end a run (none on a safe piece); [0] is the one a bridge covers.
	public BoxCollider[] BoxColliders;
	public GameObject BridgeGameObject;
	public Animation BridgeAnimation;
	public bool HasTobboganBridge;
	public GameObject TrackGameObject;
	public bool IsInclineStart;
	public bool CanHaveEagleCoin;
	public bool IsTreeObstacle;
	public bool IsRockArchObstacle;
	public GameObject UnbrokenObject;
	public GameObject BrokenObject;
	public GameObject ExplodingObject;

	private List<CachedItem> cachedItems;
	private List<GameObject> distanceMarkers;

	public PrefabCache ParentCache { get; set; }
	public PlatformPiece NextPiece { get; set; }
	public PlatformPiece PreviousPiece { get; set; }
	public PlatformPiece LeftPiece { get; set; }
	public PlatformPiece RightPiece { get; set; }
	public PowerUp AttachedPowerUp { get; set; }

	public Transform PlatformTransform
	{
		get { return transform; }
	}

	public List<CachedItem> CachedItems
	{
		get { return cachedItems; }
	}

	public List<GameObject> DistanceMarkers
	{
		get { return distanceMarkers; }
	}

	public void AddCachedItem(CachedItem item)
	{
		if (cachedItems == null)
		{
			cachedItems = new List<CachedItem>();
		}
		cachedItems.Add(item);
	}

	public void AddDistanceMarker(GameObject marker)
	{
		if (distanceMarkers == null)
		{
			distanceMarkers = new List<GameObject>();
		}
		distanceMarkers.Add(marker);
	}
}

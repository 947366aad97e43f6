using UnityEngine;

// A power-up on the track. The runner (or the eagle, for the eagle's coins out of the runner's reach) collects it:
// it goes back to its pool, or away when it has none, and Collected tells the others its type.
public class PowerUp : MonoBehaviour
{
	public delegate void PowerUpEventHandler(Type type);

	public enum Type
	{
		MegaCoin,
		CoinBonus,
		CoinMagnet,
		Boost,
		GoldenGrub
	}

	public static event PowerUpEventHandler Collected;

	public Type PowerUpType;

	public PrefabCache ParentCache { get; set; }
	public PlatformPiece ParentPlatform { get; set; }

	public static void FireEventCollected(Type type)
	{
		if (Collected != null)
		{
			Collected(type);
		}
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
		if (otherCollider.GetComponent<Adventurer>() != null || otherCollider.GetComponent<Eagle>() != null)
		{
			Recycle();
			FireEventCollected(PowerUpType);
		}
	}

	// Off its piece (found above it when GameWorld did not say) and back to its pool, or destroyed without one.
	public void Recycle()
	{
		PlatformPiece platform = ParentPlatform;
		for (Transform t = transform.parent; platform == null && t != null; t = t.parent)
		{
			platform = t.GetComponent<PlatformPiece>();
		}
		if (platform != null && platform.AttachedPowerUp == this)
		{
			platform.AttachedPowerUp = null;
		}
		ParentPlatform = null;
		if (ParentCache != null)
		{
			ParentCache.Recycle(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}

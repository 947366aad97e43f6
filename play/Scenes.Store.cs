using UnityEngine;

// The phone build's stores: the gear store, more coins, and the store's popups.
public static partial class Scenes
{
	static partial void Store(Transform panels, GameObject music)
	{
		Script<MoreCoinsPanel>(panels, "MoreCoinsPanel");
	}
}

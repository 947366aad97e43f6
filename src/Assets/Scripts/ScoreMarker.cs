using UnityEngine;

// On the distance-marker prefab: the text GameWorld writes the marker's title into.
public class ScoreMarker : MonoBehaviour
{
	public SpriteText ScoreText;
}

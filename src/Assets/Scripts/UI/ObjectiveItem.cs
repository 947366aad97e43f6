/*
 * Holds the texts and icons that panels fill to show one objective.
 */
using UnityEngine;

public class ObjectiveItem : MonoBehaviour
{
	public SpriteText TitleText;
	public SpriteText DescriptionText;
	public GameObject[] Icons;
}

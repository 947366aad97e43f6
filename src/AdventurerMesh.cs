using UnityEngine;

// The root of a character's mesh prefab (Resources "AdventurerMesh-<id>"): the animated mesh and its renderer, the
// props the Adventurer shows and hides (per character and gear), the jetpack of the gliding character.
public class AdventurerMesh : MonoBehaviour
{
	public GameObject ZennoroMesh;
	public Renderer ZennoroRenderer;
	public Material ZennoroInitialMaterial;
	public Renderer JetpackRenderer;
	public Material JetpackInitialMaterial;
	public ParticleSystem[] JetpackParticleSystems;
	public GameObject ExtraItem;
	public GameObject RocketBoots;
	/// <summary>
	/// The flames are separate objects from RocketBoots, so each can be toggled apart from the
	/// boots.
	/// </summary>
	public GameObject RocketBootLeftFlames;
	public GameObject RocketBootRightFlames;
	public GameObject MarathonNumber;
	public GameObject KayakPaddle;
	public GameObject Torch;
	public GameObject[] IceAxes;
	public GameObject Surfboard;
}

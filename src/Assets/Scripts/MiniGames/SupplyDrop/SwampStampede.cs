/*
 * Gives each listed gator's "snap" animation a random speed and start point when the object wakes.
 */
using UnityEngine;

public class SwampStampede : MonoBehaviour 
{
	public Animation[] GatorAnimations;

	private void Awake()
	{
		foreach( Animation GatorClip in GatorAnimations )
		{
			AnimationState gatorAnimationState = GatorClip["snap"];
			gatorAnimationState.speed = Random.Range(1.5f, 2.0f);
			// A random start phase keeps the gators from snapping in unison.
			gatorAnimationState.normalizedTime = Random.Range(0.0f, 1.0f);
		}
	}
}

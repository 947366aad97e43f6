/*
 * Moves every animal transform left along local x at a fixed speed each physics step and wraps it
 * back toward the start marker, while the attached AudioSource loops the stampede clip.
 */
using UnityEngine;

public class Stampede : MonoBehaviour {
	private const float Speed = 10f;
	public AudioSource SourceStampede;
	public AudioClip SndSfxStampede;
	public Transform StartTransform;
	public Transform EndTransform;
	public Transform[] AnimalTransforms;
	private float startX;
	private float endX;
	void Awake () {
		startX = StartTransform.localPosition.x;
		endX = EndTransform.localPosition.x;
		SourceStampede = this.GetComponent<AudioSource>();
		SourceStampede.clip = SndSfxStampede;
		SourceStampede.loop = true;
		SourceStampede.Play();
		SourceStampede.minDistance = 20f;
		SourceStampede.volume = 0.7f;
	}
	void FixedUpdate() {
		foreach (Transform trn in AnimalTransforms) {
			float t_xtravel = -Speed * Time.deltaTime;
			Vector3 t_xpos = trn.localPosition;
			t_xpos.x += t_xtravel;
			if (t_xpos.x <= endX) {
				// Keeps the overshoot past the end so spacing holds: with startX 10 and endX -10,
				// x -10.5 becomes 9.5.
				t_xpos.x = startX + (t_xpos.x - endX);
			}
			trn.localPosition = t_xpos;
		}
	}
}

/*
 * Animation event receivers that play the single clip or a random array clip, either straight on
 * SndSource or through AudioMgr at SndVolume.
 */
using UnityEngine;

public class SndAnimationEvent : MonoBehaviour 
{
	public AudioClip 	SndSingle;
	public AudioClip[] 	SndArray;
	public AudioSource	SndSource;
	public float		SndVolume;
	
	private void FireOneClip()
	{
		SndSource.PlayOneShot(SndSingle);
	}
	
	private void FireArrayClip() 
	{
		// Random.Range with int bounds excludes the maximum, so any index from 0 to Length-1 can
		// be picked.
		SndSource.PlayOneShot(SndArray[Random.Range(0, SndArray.Length)]);
	}
	
	private void FireAudioMgrOne()
	{
		AudioMgr.Instance.PlayAtVolume(SndSingle, SndVolume);
	}
	
	private void FireAudioMgrArray() 
	{
		AudioMgr.Instance.PlayAtVolume(SndArray, SndVolume);
	}
}

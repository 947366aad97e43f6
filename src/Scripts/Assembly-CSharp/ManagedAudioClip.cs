/*
 * Holds an audio clip with a tag and priority; the three-argument constructor turns priorities of
 * zero or below into 1.
 */
using UnityEngine;

public class ManagedAudioClip : Component
{
	public AudioClip audioClip;
	public string audioTag;
	public float priority;
	public bool compressed = true;
	
	public ManagedAudioClip(){}
	
	public ManagedAudioClip(AudioClip c, string t, int p)
	{
		audioClip = c;
		audioTag = t;
		priority = (p>0)?p : 1;
	}
}

using UnityEngine;
using System.Collections.Generic;

// The game's sound player: one-shot sound effects, and the voice-overs, queued and played one at a
// time on their own source (drained here while the game runs, and by SoundAndDie).
public class AudioMgr : MonoBehaviour
{
	private static AudioMgr instance;
	
	private AudioSource sfxSource;
	private AudioSource voSource;
	private Queue<AudioClip> voQueue = new Queue<AudioClip>();
	
	public static AudioMgr Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new GameObject("AudioMgr").AddComponent<AudioMgr>();
			}
			return instance;
		}
	}
	
	public AudioSource getVoSource
	{
		get { return voSource; }
	}
	
	public int getVoQueueCount
	{
		get { return voQueue.Count; }
	}
	
	private void Awake()
	{
		instance = this;
		sfxSource = gameObject.AddComponent<AudioSource>();
		voSource = gameObject.AddComponent<AudioSource>();
	}
	
	private void Update()
	{
		// A paused game (time scale 0) keeps its voice-overs waiting.
		if(Time.timeScale > 0.0f && !voSource.isPlaying && voQueue.Count != 0)
		{
			DequeueVO();
		}
	}
	
	public void Play(AudioClip clip)
	{
		sfxSource.PlayOneShot(clip);
	}
	
	public void PlayAtVolume(AudioClip clip, float volume)
	{
		sfxSource.PlayOneShot(clip, volume);
	}
	
	public void PlayAtVolume(AudioClip[] clips, float volume)
	{
		if(clips.Length > 0)
		{
			PlayAtVolume(clips[Random.Range(0, clips.Length)], volume);
		}
	}
	
	public void PlayVO(AudioClip clip)
	{
		voQueue.Enqueue(clip);
	}
	
	public void PlayVO(AudioClip[] clips)
	{
		if(clips.Length > 0)
		{
			PlayVO(clips[Random.Range(0, clips.Length)]);
		}
	}
	
	public void DequeueVO()
	{
		voSource.clip = voQueue.Dequeue();
		voSource.Play();
	}
}

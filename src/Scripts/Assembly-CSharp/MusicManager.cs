/*
 * Keeps one playlist built from Clips by Play and plays it only through the first "Music Player"
 * source, while the volume setter applies to every source. Pause keeps the playlist and position,
 * so Play with the same tag resumes; Stop empties it, so the next Play rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// The in-run music, on the "AudioListener"-tagged object: Play(tag) plays the entries of that tag
// set one after another, highest priority first, round and round, through the "Music Player" sources.
public class MusicManager : MonoBehaviour
{
	public string[] TagSets;
	public ManagedAudioClip[] Clips;
	public string audioTag;
	
	private AudioSource[] sources;
	private List<ManagedAudioClip> playlist = new List<ManagedAudioClip>();
	private int playlistIndex;
	private bool isPlaying;
	private float musicVolume = 1.0f;
	
	public float volume
	{
		get { return musicVolume; }
		set
		{
			musicVolume = value;
			foreach(AudioSource source in sources)
			{
				source.volume = value;
			}
		}
	}
	
	private void Awake()
	{
		GameObject musicPlayer = GameObject.Find("Music Player");
		if(musicPlayer == null)
		{
			musicPlayer = new GameObject("Music Player");
		}
		sources = musicPlayer.GetComponents<AudioSource>();
		if(sources.Length == 0)
		{
			sources = new AudioSource[] { musicPlayer.AddComponent<AudioSource>() };
		}
	}
	
	private void Update()
	{
		if(isPlaying && !sources[0].isPlaying)
		{
			// The index wraps around: with three entries, index 2 goes back to 0.
			playlistIndex = (playlistIndex + 1) % playlist.Count;
			PlayEntry();
		}
	}
	
	public void Play(string tag)
	{
		// A repeated tag resumes rather than restarting, but only while a playlist remains.
		if(tag == audioTag && playlist.Count > 0)
		{
			if(!isPlaying)
			{
				isPlaying = true;
				sources[0].Play();
			}
			return;
		}
		audioTag = tag;
		// A null Clips, or no matching entries, leaves isPlaying false and nothing plays.
		playlist = (Clips ?? new ManagedAudioClip[0]).Where(entry => entry.audioTag == tag).OrderByDescending(entry => entry.priority).ToList();
		playlistIndex = 0;
		isPlaying = playlist.Count > 0;
		if(isPlaying)
		{
			PlayEntry();
		}
	}
	
	public void Pause()
	{
		isPlaying = false;
		sources[0].Pause();
	}
	
	public void Stop()
	{
		isPlaying = false;
		playlist.Clear();
		sources[0].Stop();
	}
	
	private void PlayEntry()
	{
		sources[0].clip = playlist[playlistIndex].audioClip;
		// A lone entry loops on the source, so Update never sees it stop.
		sources[0].loop = playlist.Count == 1;
		sources[0].Play();
	}
}

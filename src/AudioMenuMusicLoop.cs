using UnityEngine;

// Back to the menus from a results screen: the run's music stops and the menu music (the
// "AudioListener"-tagged object's source) plays again, looping.
public class AudioMenuMusicLoop : MonoBehaviour
{
	public void PlayMenuMusic()
	{
		GameObject audioListener = GameObject.FindGameObjectWithTag("AudioListener");
		audioListener.GetComponent<MusicManager>().Stop();
		AudioSource menuSource = audioListener.GetComponent<AudioSource>();
		menuSource.loop = true;
		// Play restarts a source, so it is skipped when the menu track is already running and
		// keeps its position.
		if(!menuSource.isPlaying)
		{
			menuSource.Play();
		}
	}
}

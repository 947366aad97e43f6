using UnityEngine;

/// <summary>
/// This class plays a sound and then destroys itself.
/// 
/// DANGER DANGER DANGER: This class is only meant to be used for TEMPORARY GameObjects!
///  			If this GameObject contains any original scene objects, it WILL
///  			destroy those objects as well!
///  			Use this class to create your own temporary GameObjects that you add/destroy 
///  			to a parent. This will keep your GameObject playing the sound that you want.
/// </summary>
[AddComponentMenu("Alderex/FX/Sound and Die")]
public class SoundAndDie : MonoBehaviour 
{
	private AudioClip snd;
	private AudioSource voSource;
	
	public void Start()
	{
		voSource = AudioMgr.Instance.getVoSource;
	}
	
	private void Update()
	{
		if(!voSource.isPlaying &&
			AudioMgr.Instance.getVoQueueCount != 0)
		{
			AudioMgr.Instance.DequeueVO();
		}
	}
	
	public void Go(AudioClip _snd, float fDelay)
	{
		snd = _snd;
		Invoke("PlaySnd", fDelay);
	}
	
	private void PlaySnd()
	{
		AudioMgr.Instance.Play(snd);
		Destroy(this.gameObject);
	}
}

/*
 * Checks that clips queued with PlayVO reach AudioMgr's voice source one at a time and in queue
 * order, in a scene holding a SoundAndDie object.
 */
using UnityEngine;
using Xunit;

public class AudioMgrTests : EngineTest
{
	[Fact]
	public void VoiceOversQueuePlayOneAtATimeAsSoundAndDieDrainsThem()
	{
		AudioClip[] clips = { new AudioClip(), new AudioClip(), new AudioClip() };
		Engine.LoadScene(() => new GameObject("VoPump").AddComponent<SoundAndDie>());
		foreach(AudioClip clip in clips)
		{
			AudioMgr.Instance.PlayVO(clip);
		}
		AudioSource voSource = AudioMgr.Instance.getVoSource;
		for(int i = 0; i < clips.Length; i++)
		{
			Engine.Frame();
			Assert.Same(clips[i], voSource.clip);
			Assert.Equal(clips.Length - 1 - i, AudioMgr.Instance.getVoQueueCount);
			// A second frame with the clip still playing keeps it on the source; stopping it lets
			// the next frame take clip i + 1 and shorten the queue by one more.
			Engine.Frame();
			Assert.Same(clips[i], voSource.clip);
			voSource.Stop();
		}
	}
}

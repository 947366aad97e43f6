/*
 * Animation event receivers that play the adventurer's swim or paddle sounds through AudioMgr;
 * left and right paddle events also trigger that side's splash.
 */
using UnityEngine;

public class SndAdventurerAnim : MonoBehaviour 
{
	private Adventurer adventurer;
	
	private void Start ()
	{
		adventurer = Adventurer.Instance;
	}

	private void SndSwim()
	{
		AudioMgr.Instance.PlayAtVolume(adventurer.SndSfxSwim, 0.3f);
	}
	
	private void SndPaddle()
	{
		AudioMgr.Instance.PlayAtVolume(adventurer.SndSfxPaddle, 0.6f);
	}
	
	private void SndLeftPaddle()
	{
		AudioMgr.Instance.PlayAtVolume(adventurer.SndSfxPaddle, 0.6f);
		adventurer.OnLeftPaddleSplash();
	}
	
	private void SndRightPaddle()
	{
		AudioMgr.Instance.PlayAtVolume(adventurer.SndSfxPaddle, 0.6f);
		adventurer.OnRightPaddleSplash();
	}
}

/*
 * Logs its display to the session flow, resets the time scale on resume, and on exit disables the
 * main camera and plays menu audio.
 */
using UnityEngine;

public class QuitPanel : MonoBehaviour
{
	public AudioSource MenuSource;

	private void OnEnable()
	{
		SessionStats.Instance.UpdateGameFlow(this.name);
	}
	
	private void OnResumePressed()
	{
		Time.timeScale = 1.0f;
	}
	
	private void OnGameplayExited()
	{
		Camera.mainCamera.gameObject.SetActiveRecursively(false);
		MenuSource.Play();
	}
}

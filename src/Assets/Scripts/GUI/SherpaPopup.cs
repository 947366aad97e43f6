/*
 * Shows a popup with a punch-scale entrance, a random localized hint and a level counter that
 * ticks up from the previous level. Awake fills the list of hint keys, so Show relies on Awake
 * having run first. During the entrance tween the background uses a white material, and when the
 * tween completes the background is given the sherpa's material. Both tweens use
 * time-scale-independent updates, so they play even while game time is scaled down or paused.
 */
using UnityEngine;
using System;
using System.Collections;

public class SherpaPopup : MonoBehaviour
{
    public SpriteText FactText;
    public SpriteText LevelText;
    public GameObject Sherpa;
    public GameObject SherpaBackground;
    public Material SherpaWhiteMat;
	public AudioClip SherpaClip;

    private ArrayList Facts;

    void Awake()
    {
        Facts = new ArrayList ();
        Facts.Add("Sherpa.Hint.0");
        Facts.Add("Sherpa.Hint.1");
        Facts.Add("Sherpa.Hint.2");
        Facts.Add("Sherpa.Hint.3");
        Facts.Add("Sherpa.Hint.4");
        Facts.Add("Sherpa.Hint.5");
        Facts.Add("Sherpa.Hint.6");
        Facts.Add("Sherpa.Hint.7");
        Facts.Add("Sherpa.Hint.8");
        Facts.Add("Sherpa.Hint.9");
        Facts.Add("Sherpa.Hint.10");
        Facts.Add("Sherpa.Hint.11");
        Facts.Add("Sherpa.Hint.12");
        Facts.Add("Sherpa.Hint.13");
        Facts.Add("Sherpa.Hint.14");
        Facts.Add("Sherpa.Hint.15");
        Facts.Add("Sherpa.Hint.16");
        Facts.Add("Sherpa.Hint.17");
        Facts.Add("Sherpa.Hint.18");
        Facts.Add("Sherpa.Hint.19");
        Facts.Add("Sherpa.Hint.20");
        // The conditional entry sits at index 21, so the list holds 31 keys whichever value
        // GameState.NOOK has.
        Facts.Add(GameState.NOOK ? "Sherpa.Hint.21" : "Sherpa.Hint.22");
        Facts.Add("Sherpa.Hint.23");
		Facts.Add("Sherpa.Hint.24");
		Facts.Add("Sherpa.Hint.25");
		Facts.Add("Sherpa.Hint.26");
		Facts.Add("Sherpa.Hint.27");
		Facts.Add("Sherpa.Hint.28");
		Facts.Add("Sherpa.Hint.29");
		Facts.Add("Sherpa.Hint.30");
		Facts.Add("Sherpa.Hint.31");
    }

    public void Show()
    {
		if (!this.Sherpa) {
			return;
		}
		
        // Captured before the background swap so the completion delegate can apply it to the
        // background once the 0.125-second entrance finishes.
        Material sherpaMat = Sherpa.renderer.material;
        SherpaBackground.renderer.material = SherpaWhiteMat;
        float scaleStart = 0.2f;
        Sherpa.transform.localScale = new Vector3 (scaleStart,scaleStart,scaleStart);
        TweenConfig open = new TweenConfig ().scale (new Vector3 (1f, 1f, 1f), false).setEaseType (EaseType.Punch).setUpdateType(UpdateType.TimeScaleIndependentUpdate).onComplete( delegate(AbstractTween tween) {
			this.SherpaBackground.renderer.material = sherpaMat;
        });

        Tween opentween = Go.to (Sherpa.transform, .125f, open);
        displayRandomFact ();
        UpdateLevelNum ();
        SessionStats.Instance.UpdateGameFlow(this.name);
    }

    public void displayRandomFact()
    {
        // Random.Range with int arguments excludes the upper bound, so with 31 keys the index runs
        // 0 to 30.
        FactText.Text =Localization.instance.Get(Facts[UnityEngine.Random.Range(0,Facts.Count)] as string);
    }

    private void UpdateLevelNum()
    {
        // Shows the previous level first; when the delayed bump tween completes, the delegate
        // writes the current level and plays the clip. For example, level 5 shows 4 and then 5.
        LevelText.Text = (GameState.Instance.CurrentLevel - 1).ToString ();
        TweenConfig bump = new TweenConfig ().scale (new Vector3 (1f, 1f, 1f), false).setDelay (0.5f).setUpdateType (UpdateType.TimeScaleIndependentUpdate).onComplete( delegate(AbstractTween tween) {
            LevelText.Text = GameState.Instance.CurrentLevel.ToString ();
			AudioMgr.Instance.PlayAtVolume(SherpaClip, 1f);
        });
        Tween lvlTween = Go.to (LevelText.transform, .175f, bump);
    }
}

// Stand-in for GoKit's Go (prime31 GoKit plug-in): starts and kills tweens; its driver object "GoKit" (made on first use) steps them every frame on the engine's clock.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go instance;

	List<AbstractTween> tweens = new List<AbstractTween>();
	float lastRealtime;

	// created on first use; Engine.Reset destroys it, and its tweens with it
	static Go driver
	{
		get
		{
			if (!instance)
			{
				instance = new GameObject("GoKit").AddComponent<Go>();
				instance.lastRealtime = Time.realtimeSinceStartup;
			}
			return instance;
		}
	}

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		addTween(tween);
		return tween;
	}

	// starts at the config's values and ends at the target's present ones
	public static Tween from(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		tween.isFrom = true;
		tween.begin();
		addTween(tween);
		return tween;
	}

	internal static void addTween(AbstractTween tween)
	{
		if (!tween.alive)
		{
			tween.alive = true;
			driver.tweens.Add(tween);
		}
	}

	public static void removeTween(AbstractTween tween)
	{
		tween.alive = false;
		if (instance)
			instance.tweens.Remove(tween);
	}

	public static void killAllTweens()
	{
		if (instance)
		{
			foreach (AbstractTween tween in instance.tweens)
				tween.alive = false;
			instance.tweens.Clear();
		}
	}

	public static void killAllTweensWithTarget(object target)
	{
		if (instance)
		{
			foreach (AbstractTween tween in instance.tweens.ToArray())
			{
				if (tween.hasTarget(target))
					removeTween(tween);
			}
		}
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float unscaled = now - lastRealtime;
		lastRealtime = now;
		foreach (AbstractTween tween in tweens.ToArray())
		{
			if (tween.alive && tween.step(Time.deltaTime, unscaled))
				removeTween(tween);
		}
	}
}

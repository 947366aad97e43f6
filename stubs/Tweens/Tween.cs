// Stand-in for GoKit's AbstractTween, Tween and TweenChain (prime31 GoKit plug-in): a timed, eased change of a Transform's or Material's properties, and a sequence of them.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractTween
{
	internal bool alive;

	public void play()
	{
		Go.addTween(this);
	}

	// advances by the frame's scaled and unscaled time; true once finished
	internal abstract bool step(float deltaTime, float unscaledDeltaTime);

	internal abstract bool hasTarget(object target);
}

public class Tween : AbstractTween
{
	public object target { get; private set; }

	float duration, delay, elapsed;
	List<TweenConfig.Property> properties;
	EaseType easeType;
	UpdateType updateType;
	Action<AbstractTween> onCompleteHandler;
	internal bool isFrom;
	bool started;
	Vector3[] starts, ends;
	Color[] startColors, endColors;

	public Tween(object target, float duration, TweenConfig config, Action<AbstractTween> onComplete = null)
	{
		this.target = target;
		this.duration = duration;
		properties = new List<TweenConfig.Property>(config.properties);
		easeType = config.easeType;
		updateType = config.updateType;
		delay = config.delay;
		onCompleteHandler = onComplete ?? config.onCompleteHandler;
	}

	public void setOnCompleteHandler(Action<AbstractTween> onComplete)
	{
		onCompleteHandler = onComplete;
	}

	internal override bool hasTarget(object target)
	{
		return target != null && target == this.target;
	}

	Vector3 get(TweenConfig.Kind kind)
	{
		Transform t = (Transform)target;
		switch (kind)
		{
		case TweenConfig.Kind.Position: return t.position;
		case TweenConfig.Kind.LocalPosition: return t.localPosition;
		case TweenConfig.Kind.EulerAngles: return t.eulerAngles;
		case TweenConfig.Kind.LocalEulerAngles: return t.localEulerAngles;
		}
		return t.localScale;
	}

	void set(TweenConfig.Kind kind, Vector3 v)
	{
		Transform t = (Transform)target;
		switch (kind)
		{
		case TweenConfig.Kind.Position: t.position = v; break;
		case TweenConfig.Kind.LocalPosition: t.localPosition = v; break;
		case TweenConfig.Kind.EulerAngles: t.eulerAngles = v; break;
		case TweenConfig.Kind.LocalEulerAngles: t.localEulerAngles = v; break;
		default: t.localScale = v; break;
		}
	}

	// reads the start values (at the end of the delay, or at once for a "from" tween)
	internal void begin()
	{
		started = true;
		int n = properties.Count;
		starts = new Vector3[n];
		ends = new Vector3[n];
		startColors = new Color[n];
		endColors = new Color[n];
		for (int i = 0; i < n; i++)
		{
			TweenConfig.Property p = properties[i];
			if (p.kind == TweenConfig.Kind.MaterialColor)
			{
				Color c = ((Material)target).color;
				Color e = p.relative ? c + p.color : p.color;
				startColors[i] = isFrom ? e : c;
				endColors[i] = isFrom ? c : e;
				continue;
			}
			Vector3 current = get(p.kind);
			Vector3 end = p.relative ? current + p.end : p.end;
			if (p.kind == TweenConfig.Kind.EulerAngles || p.kind == TweenConfig.Kind.LocalEulerAngles)
			{
				// turn each angle the short way round
				for (int a = 0; a < 3; a++)
					end[a] = current[a] + Mathf.DeltaAngle(current[a], end[a]);
			}
			starts[i] = isFrom ? end : current;
			ends[i] = isFrom ? current : end;
		}
		apply(0f);
	}

	void apply(float e)
	{
		for (int i = 0; i < properties.Count; i++)
		{
			TweenConfig.Property p = properties[i];
			if (p.kind == TweenConfig.Kind.MaterialColor)
			{
				((Material)target).color = startColors[i] + (endColors[i] - startColors[i]) * e;
				continue;
			}
			Vector3 v = starts[i] + (ends[i] - starts[i]) * e;
			Vector3 current = get(p.kind);
			for (int a = 0; a < 3; a++)
			{
				if (!p.axes[a])
					v[a] = current[a];
			}
			set(p.kind, v);
		}
	}

	internal override bool step(float deltaTime, float unscaledDeltaTime)
	{
		UnityEngine.Object o = target as UnityEngine.Object;
		if (target != null && !o)
			return true;
		elapsed += updateType == UpdateType.TimeScaleIndependentUpdate ? unscaledDeltaTime : deltaTime;
		if (elapsed < delay)
			return false;
		if (!started)
			begin();
		float t = duration > 0f ? Mathf.Min((elapsed - delay) / duration, 1f) : 1f;
		apply(GoEase.Apply(easeType, t));
		if (t < 1f)
			return false;
		if (onCompleteHandler != null)
			onCompleteHandler(this);
		return true;
	}
}

public class TweenChain : AbstractTween
{
	List<AbstractTween> items = new List<AbstractTween>();

	public TweenChain append(AbstractTween tween)
	{
		items.Add(tween);
		return this;
	}

	public TweenChain appendDelay(float seconds)
	{
		return append(new Tween(null, seconds, new TweenConfig()));
	}

	internal override bool step(float deltaTime, float unscaledDeltaTime)
	{
		// the next item starts (reads its start values) as soon as the one before it ends
		while (items.Count > 0 && items[0].step(deltaTime, unscaledDeltaTime))
		{
			items.RemoveAt(0);
			deltaTime = unscaledDeltaTime = 0f;
		}
		return items.Count == 0;
	}

	internal override bool hasTarget(object target)
	{
		return items.Exists(t => t.hasTarget(target));
	}
}

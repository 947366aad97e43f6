// Stand-in for GoKit's TweenConfig (prime31 GoKit plug-in): the properties a tween animates, its ease, clock, delay and completion handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenConfig
{
	internal enum Kind { Position, LocalPosition, EulerAngles, LocalEulerAngles, Scale, MaterialColor }

	internal class Property
	{
		public Kind kind;
		public Vector3 end;
		public Color color;
		public bool relative;
		public bool[] axes;
	}

	internal List<Property> properties = new List<Property>();
	internal EaseType easeType = EaseType.Linear;
	internal UpdateType updateType = UpdateType.Update;
	internal float delay;
	internal Action<AbstractTween> onCompleteHandler;

	TweenConfig add(Kind kind, Vector3 end, bool relative, bool x, bool y, bool z)
	{
		properties.Add(new Property { kind = kind, end = end, relative = relative, axes = new bool[] { x, y, z } });
		return this;
	}

	// This game's GoKit: the bools after the end value say which axes (x, y, z) the tween moves; an axis
	// left out keeps whatever the game sets on it (the camera origin's x follows the runner's lane).
	public TweenConfig position(Vector3 endValue, bool x = true, bool y = true, bool z = true)
	{
		return add(Kind.Position, endValue, false, x, y, z);
	}

	public TweenConfig localPosition(Vector3 endValue, bool x = true, bool y = true, bool z = true)
	{
		return add(Kind.LocalPosition, endValue, false, x, y, z);
	}

	public TweenConfig rotation(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.EulerAngles, endValue, isRelative, true, true, true);
	}

	public TweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.EulerAngles, endValue, isRelative, true, true, true);
	}

	public TweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.LocalEulerAngles, endValue, isRelative, true, true, true);
	}

	public TweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public TweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return add(Kind.Scale, endValue, isRelative, true, true, true);
	}

	public TweenConfig materialColor(Color endValue, MaterialColorType colorName = MaterialColorType._Color, bool isRelative = false)
	{
		properties.Add(new Property { kind = Kind.MaterialColor, color = endValue, relative = isRelative });
		return this;
	}

	public TweenConfig setEaseType(EaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public TweenConfig setUpdateType(UpdateType updateType)
	{
		this.updateType = updateType;
		return this;
	}

	public TweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public TweenConfig onComplete(Action<AbstractTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}
}

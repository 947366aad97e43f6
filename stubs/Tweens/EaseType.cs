// Stand-in for GoKit's EaseType, UpdateType and MaterialColorType (prime31 GoKit plug-in): the names the game uses, and the easing curves.
using UnityEngine;

public enum EaseType
{
	Linear,
	QuadOut,
	CubicOut,
	ExpoOut,
	BackOut,
	EaseOutBack,
	Punch
}

public enum UpdateType
{
	Update,
	TimeScaleIndependentUpdate
}

public enum MaterialColorType
{
	_Color
}

internal static class GoEase
{
	// progress t (0..1) eased; every curve starts at 0 and ends at 1
	internal static float Apply(EaseType type, float t)
	{
		float u = 1f - t;
		switch (type)
		{
		case EaseType.QuadOut:
			return 1f - u * u;
		case EaseType.CubicOut:
			return 1f - u * u * u;
		case EaseType.ExpoOut:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.BackOut:
		case EaseType.EaseOutBack:
			return 1f - u * u * (2.70158f * u - 1.70158f);
		case EaseType.Punch:
			// a pop: overshoots the end value and settles on it
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t) * Mathf.Cos(t * 2f * Mathf.PI / 0.3f);
		}
		return t;
	}
}

using UnityEngine;

/// <summary>
/// Easing curves between two values. t runs from 0 to 1: t at or below 0 gives from, t at or
/// above 1 gives exactly to (a NaN t, from a zero duration, counts as finished and also gives to).
/// In curves start slowly, Out curves end slowly, InOut curves do both, each half taking half the
/// time. EasingType.None and EasingDirection.None mean no easing: a straight line.
/// </summary>
public static class tk2dEasing
{
	/// <summary>
	/// The easing the game uses by default: quadratic in and out, slow at both ends.
	/// </summary>
	public static float Ease(float from, float to, float t)
	{
		return Ease(EasingDirection.InOut, EasingType.Quadratic, from, to, t);
	}

	public static float Ease(EasingDirection direction, EasingType type, float from, float to, float t)
	{
		if (!(t < 1f)) return to;
		if (t <= 0f) return from;

		float eased;
		switch (direction)
		{
			case EasingDirection.In:
				eased = EaseIn(type, t);
				break;
			case EasingDirection.Out:
				eased = EaseOut(type, t);
				break;
			case EasingDirection.InOut:
				// The first half is the In curve squeezed into [0, 0.5], the second half the Out
				// curve squeezed into [0.5, 1]; they meet at 0.5.
				eased = (t < 0.5f) ? EaseIn(type, t * 2f) * 0.5f : 0.5f + EaseOut(type, t * 2f - 1f) * 0.5f;
				break;
			default:
				eased = t;
				break;
		}

		return from + (to - from) * eased;
	}

	/// <summary>
	/// The In curve on [0, 1]: 0 at 0 and 1 at 1.
	/// </summary>
	static float EaseIn(EasingType type, float t)
	{
		switch (type)
		{
			case EasingType.Quadratic:
				return t * t;
			case EasingType.Cubic:
				return t * t * t;
			case EasingType.Quartic:
				return t * t * t * t;
			case EasingType.Quintic:
				return t * t * t * t * t;
			case EasingType.Sinusoidal:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EasingType.Exponentional:
				return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EasingType.Circular:
				return 1f - Mathf.Sqrt(1f - t * t);
			case EasingType.Bounce:
				return 1f - BounceOut(1f - t);
			case EasingType.Elastic:
				// Period 0.3 with no extra amplitude: it swings below zero before snapping to 1.
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - 0.075f) * (2f * Mathf.PI) / 0.3f);
			default:
				return t;
		}
	}

	/// <summary>
	/// The Out curve on [0, 1], the In curve mirrored: 1 - In(1 - t).
	/// </summary>
	static float EaseOut(EasingType type, float t)
	{
		if (type == EasingType.Bounce) return BounceOut(t);
		return 1f - EaseIn(type, 1f - t);
	}

	/// <summary>
	/// A ball dropped onto 1: a rise then three shrinking bounces, landing on 1 at t = 1.
	/// </summary>
	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
			return 7.5625f * t * t;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}

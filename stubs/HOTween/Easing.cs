// Stand-in for the HOTween tween plug-in's ease curves (Holoville.HOTween.Core.Easing), and the EasingCurves helper the scripts call.
using System;
using UnityEngine;
using Holoville.HOTween;

namespace Holoville.HOTween.Core.Easing
{
	internal static class Ease
	{
		const float Back = 1.70158f;

		// Maps the tween's time fraction t (0..1) to its position fraction.
		public static float Evaluate(EaseType p_ease, float t)
		{
			switch (p_ease) {
			case EaseType.EaseInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.EaseInOutSine: return (1 - (float)Math.Cos(t * Math.PI)) / 2;
			case EaseType.EaseInQuad: return t * t;
			case EaseType.EaseOutQuad: return 1 - (1 - t) * (1 - t);
			case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			case EaseType.EaseInCubic: return t * t * t;
			case EaseType.EaseInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
			case EaseType.EaseOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
			case EaseType.EaseInQuint: return (float)Math.Pow(t, 5);
			case EaseType.EaseInBack: return t * t * ((Back + 1) * t - Back);
			case EaseType.EaseOutBack: t -= 1; return t * t * ((Back + 1) * t + Back) + 1;
			case EaseType.EaseOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case EaseType.EaseOutElastic:
				if (t <= 0 || t >= 1) return t;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * 2 * Math.PI / 0.3f)) + 1;
			// An ease type with no case in this switch comes out linear in this stub, unlike
			// HOTween, which gives each of its ease types its own curve (EaseOutCubic,
			// EaseInOutBounce and the rest).
			default: return t;
			}
		}
	}
}

public static class EasingCurves
{
	public static float linear(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value);
	}

	public static float easeOutQuad(float start, float end, float value)
	{
		return start + (end - start) * Holoville.HOTween.Core.Easing.Ease.Evaluate(EaseType.EaseOutQuad, value);
	}
}

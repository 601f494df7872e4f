// Stand-in for DOTween (DG.Tweening): the easing functions, t and the result as fractions of the tween (0..1).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        const float Back = 1.70158f;
        const float TwoPi = (float)(Math.PI * 2);
        const float HalfPi = (float)(Math.PI / 2);

        internal static float Evaluate(Tween tween, float t)
        {
            if (tween.easeCurve != null) return Curve(tween.easeCurve, t);
            return Evaluate(tween.easeType, t);
        }

        // A curve is read over its own time span, so a curve keyed 0..2 covers the whole tween.
        static float Curve(AnimationCurve curve, float t)
        {
            float len = curve.length > 0 ? curve[curve.length - 1].time : 1f;
            return curve.Evaluate(t * len);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f - Pow(1f - t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * Evaluate(Ease.InCirc, t * 2f) : 0.5f + 0.5f * Evaluate(Ease.OutCirc, t * 2f - 1f);
                case Ease.InElastic: return 1f - Evaluate(Ease.OutElastic, 1f - t);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * TwoPi / 0.3f)) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * Evaluate(Ease.InElastic, t * 2f) : 0.5f + 0.5f * Evaluate(Ease.OutElastic, t * 2f - 1f);
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
                case Ease.InOutBack:
                    return t < 0.5f ? 0.5f * Evaluate(Ease.InBack, t * 2f) : 0.5f + 0.5f * Evaluate(Ease.OutBack, t * 2f - 1f);
                case Ease.InBounce: return 1f - Evaluate(Ease.OutBounce, 1f - t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBounce:
                    return t < 0.5f ? 0.5f * Evaluate(Ease.InBounce, t * 2f) : 0.5f + 0.5f * Evaluate(Ease.OutBounce, t * 2f - 1f);
                case Ease.INTERNAL_Zero: return t >= 1f ? 1f : 0f;
                case Ease.Unset: return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t);
                default: return t; // Linear; the Flash family has no flash here and runs linearly.
            }
        }

        static float Pow(float v, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= v;
            return r;
        }

        static float InOut(float t, int n) => t < 0.5f ? 0.5f * Pow(t * 2f, n) : 1f - 0.5f * Pow((1f - t) * 2f, n);
    }
}

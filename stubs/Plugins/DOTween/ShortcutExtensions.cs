// Stand-in for DOTween (DG.Tweening): the DO... shortcuts the scripts call on transforms, graphics and renderers.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping, AxisConstraint axis = AxisConstraint.None)
        {
            var t = DOTween.Make(new Vector3Plug(), getter, setter, endValue, duration, target);
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = axis;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, () => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, snapping, AxisConstraint.Y);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, () => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, snapping, AxisConstraint.X);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Move(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => Move(target, () => target.localScale, x => target.localScale = x, new Vector3(endValue, 0f, 0f), duration, false, AxisConstraint.X);

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter,
            Vector3 endValue, float duration, RotateMode mode, EulerPlug plug = null)
        {
            var t = DOTween.Make(plug ?? new EulerPlug(), getter, setter, endValue, duration, target);
            t.plugOptions.rotateMode = mode;
            return t;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.rotation, x => target.rotation = x, endValue, duration, mode);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, mode);

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => DOTween.Make(new QuaternionPlug(), () => target.rotation, x => target.rotation = x, endValue, duration, target);

        /// <summary>Turns the transform to face `towards`, found when the tween starts.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var plug = new EulerPlug();
            Vector3 upAxis = up ?? Vector3.up;
            plug.endAtStartup = () =>
            {
                Vector3 dir = towards - target.position;
                if (axisConstraint == AxisConstraint.X) dir.x = 0f;
                else if (axisConstraint == AxisConstraint.Y) dir.y = 0f;
                else if (axisConstraint == AxisConstraint.Z) dir.z = 0f;
                return dir == Vector3.zero ? target.eulerAngles : Quaternion.LookRotation(dir, upAxis).eulerAngles;
            };
            return Rotate(target, () => target.rotation, x => target.rotation = x, Vector3.zero, duration, RotateMode.Fast, plug);
        }

        /// <summary>Moves along the waypoints, starting from the position the transform has when the tween starts.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // This stub ignores gizmoColor, while DOTween uses it to draw the path in the Scene
            // view. It stores pathMode, but PathPlug never reads it, while in DOTween the mode
            // decides how the target is oriented along the path when a look-at option is set.
            var t = DOTween.Make(new PathPlug(), () => target.position, x => target.position = x, new Path(pathType, path, resolution), duration, target);
            t.plugOptions.mode = pathMode;
            return t;
        }

        /// <summary>Shakes the local position around where it starts and ends there.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true)
        {
            var plug = new ShakePlug { strength = strength, vibrato = vibrato, randomness = randomness, snapping = snapping, fadeOut = fadeOut };
            return DOTween.Make(plug, () => target.localPosition, x => target.localPosition = x, (Vector3[])null, duration, target).SetEase(Ease.Linear);
        }

        static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = DOTween.Make(new ColorPlug(), getter, setter, new Color(0f, 0f, 0f, endValue), duration, target);
            t.plugOptions.alphaOnly = true;
            return t;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => Fade(target, () => target.color, x => target.color = x, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => Fade(target, () => target.color, x => target.color = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => DOTween.Make(new FloatPlug(), () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration, target);
    }
}

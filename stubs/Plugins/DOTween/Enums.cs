// Stand-in for DOTween (DG.Tweening): the public enums and the callback delegate (numbers as serialized by the scripts' fields).
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum PathType { Linear, CatmullRom, CubicBezier }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
}

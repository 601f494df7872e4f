// Stand-in for UnityEngine.Rendering: the scripts only import the namespace.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

// Stand-in for UnityEngine.Assertions and UnityEngine.Serialization: the scripts only import them.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}

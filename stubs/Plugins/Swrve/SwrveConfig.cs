// Stand-in for the Swrve Unity SDK's SwrveConfig: the serialized per-platform settings object (the game sets no field of it).
using System;

namespace SwrveUnity
{
    [Serializable]
    public class SwrveConfig
    {
    }
}

// Stand-in for Prime31's Utils: logObject writes an object (lists and dictionaries included) to the log as JSON.
using Newtonsoft.Json;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            UnityEngine.Debug.Log(obj == null ? "null" : JsonConvert.SerializeObject(obj, Formatting.Indented));
        }
    }
}

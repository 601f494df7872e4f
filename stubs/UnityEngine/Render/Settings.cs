// Stand-in for UnityEngine.QualitySettings and LensFlare: plain holders; nothing is drawn.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        static QualitySettings() { EngineHost.OnReset += () => s_Level = 0; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
    }

    public class LensFlare : Behaviour
    {
    }
}

/*
 * In Awake, drops Unity to quality level 0, applying expensive changes, for devices rated Medium
 * or lower.
 */
using UnityEngine;


namespace Core.Performance.Scalability {
    public class QualitySettingsConfigurator : MonoBehaviour
    {

        public void Awake()
        {
            var quality = QualityConfig.GetDeviceLevel();

            if(quality <= QualityConfig.DeviceLevel.Medium)
            {
                QualitySettings.SetQualityLevel(0,true);
            }
        }
    }
}

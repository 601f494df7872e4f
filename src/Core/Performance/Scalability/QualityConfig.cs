/*
 * Holds the device level used by the scalability components. GetDeviceLevel reads the level stored
 * in PlayerPrefs under "CustomDeviceLevel" and returns Low (20) when nothing was saved. The enum
 * values are spaced by ten, so the >= and < comparisons elsewhere follow this order.
 */
using ObnoNex.blackBoard;
using UnityEngine;
using ElmeNex.Core.Utils;

namespace Core.Performance.Scalability{
    public static class QualityConfig
    {
        public enum DeviceLevel
        {
            NotSet = 5,
            VeryLow = 10,
            Low = 20,
            Medium = 30,
            High = 40,
            VeryHigh = 50
        }

        private static DeviceLevel SimulatedDeviceLevel
        {
            get { return BlackBoard.Instance.editorDeviceLevel; }
        }

        public static DeviceLevel CustomDeviceLevel
        {
            get
            {
                return (DeviceLevel) PlayerPrefs.GetInt("CustomDeviceLevel", (int) DeviceLevel.Low);
            }
            // The level is stored as its integer value and kept across sessions.
            set { PlayerPrefs.SetInt("CustomDeviceLevel",(int) value); }
        }

        public static DeviceLevel GetDeviceLevel()
        {

            var currentLevel = DeviceLevel.Low;
            currentLevel = CustomDeviceLevel;
            return currentLevel;
        }
    }
}

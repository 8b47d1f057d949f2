using System;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// The player's graphics quality, kept in PlayerPrefs "Quality" (High until changed).
    /// </summary>
    public static class KQuality
    {
        public enum QualityEnum
        {
            Low,
            High
        }

        /// <summary>
        /// Raised with the new quality whenever it changes.
        /// </summary>
        public static event Action<QualityEnum> QualityChangeEvent;

        public static QualityEnum Quality
        {
            get { return (QualityEnum)PlayerPrefs.GetInt("Quality", (int)QualityEnum.High); }
            set
            {
                if (value != Quality)
                {
                    PlayerPrefs.SetInt("Quality", (int)value);
                    if (QualityChangeEvent != null) QualityChangeEvent(value);
                }
            }
        }
    }
}

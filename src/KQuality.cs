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

        private static Action<QualityEnum> _QualityChangeEvent;

        /// <summary>
        /// Raised with the new quality whenever it changes; a new listener is first called once
        /// with the stored quality.
        /// </summary>
        public static event Action<QualityEnum> QualityChangeEvent
        {
            add
            {
                _QualityChangeEvent += value;
                value(Quality);
            }
            remove { _QualityChangeEvent -= value; }
        }

        public static QualityEnum Quality
        {
            get { return (QualityEnum)PlayerPrefs.GetInt("Quality", (int)QualityEnum.High); }
            set
            {
                if (value != Quality)
                {
                    PlayerPrefs.SetInt("Quality", (int)value);
                    if (_QualityChangeEvent != null) _QualityChangeEvent(value);
                }
            }
        }
    }
}

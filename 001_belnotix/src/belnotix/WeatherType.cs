/*
 * Weather kinds are numbered from zero, and each kind's mask flag is made by shifting 1 left by
 * that number.
 */
using UnityEngine;

namespace belnotix
{
    /// <summary>
    /// 天気識別番号。プロジェクト固有の値。
    /// </summary>
    public enum WeatherType : int
    {
        Sunny = 0,
        Cloudy,
        Rain,
        Snow,
        /// <summary>
        /// COUNT is 4, the number of kinds before it, and has no mask flag.
        /// </summary>
        COUNT
    }

    /// <summary>
    /// 天候識別番号のビットマスク表現。
    /// </summary>
    public enum WeatherTypeMask : int
    {
        Sunny = 1 << (int)WeatherType.Sunny,
        Cloudy = 1 << (int)WeatherType.Cloudy,
        /// <summary>
        /// For example, Rain is 2, so its flag is 1 &lt;&lt; 2 = 4.
        /// </summary>
        Rain = 1 << (int)WeatherType.Rain,
        Snow = 1 << (int)WeatherType.Snow,
    };
}

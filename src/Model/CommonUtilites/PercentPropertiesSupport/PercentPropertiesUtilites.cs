/*
 * Checks and computes whole-number percentages and keeps the computed ones within 0 to 100.
 */
using System;
using SyviTec.Model.CommonUtilites.PercentPropertiesSupport.Exceptions;

namespace SyviTec.Model.CommonUtilites.PercentPropertiesSupport
{
    public static class PercentPropertiesUtilites
    {
        /// <summary>
        /// Both ends are inclusive, so 0 and 100 pass and 101 fails.
        /// </summary>
        public static bool ValidPercent(Int32 value)
        {
            return (value >= 0) && (value <= 100);
        }

        public static void ThrowInvalidPercentPropertyValueException(string propertyName, Int32 propertyValue)
        {
            throw new InvalidPercentPropertyValueException(propertyName, propertyValue);
        }

        public static Int32 GetPercent(Decimal currentCount, Decimal totalCount)
        {
            // Floors the ratio: 1 of 3 gives 33, and 5 of 4 gives 125, which becomes 100. A
            // negative ratio becomes 0, and a zero total gives 0 instead of dividing.
            var percent = totalCount != default(Int32) ? Convert.ToInt32(Math.Floor(currentCount/totalCount*100)) : default(Int32);
            if (ValidPercent(percent))
            {
                return percent;
            }
            else if (percent > 100)
            {
                return 100;
            }
            return default(Int32);
        }
    }
}

using System;
using SyviTec.Model.CommonUtilites.PercentPropertiesSupport.Exceptions;

namespace SyviTec.Model.CommonUtilites.PercentPropertiesSupport
{
    public static class PercentPropertiesUtilites
    {
        public static bool ValidPercent(int value)
        {
            return value >= 0 && value <= 100;
        }
        public static void ThrowInvalidPercentPropertyValueException(string propertyName, int propertyValue)
        {
            throw new InvalidPercentPropertyValueException(propertyName, propertyValue);
        }

        /// <summary>
        /// Rounds down and clamps to 0..100, for example 2 of 3 gives 66, and a zero total gives 0.
        /// </summary>
        public static int GetPercent(decimal currentCount, decimal totalCount)
        {
            // Convert.ToInt32 throws on overflow when the ratio is far above the int range.
            var result = totalCount == 0 ? 0 : Convert.ToInt32(Math.Floor(currentCount / totalCount * 100));

            if (ValidPercent(result))
                return result;

            if (result > 100)
                return 100;

            return 0;
        }
    }
}

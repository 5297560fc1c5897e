/*
 * Signals a percent property outside 0 to 100, with a message that names the property and its
 * actual value.
 */
using System;

namespace SyviTec.Model.CommonUtilites.PercentPropertiesSupport.Exceptions
{
    public class InvalidPercentPropertyValueException : Exception
    {
        /// <summary>
        /// With "Progress" and 150 the message reads "Property value Progress must be between 0 and
        /// 100. Actual property value: 150."
        /// </summary>
        private const string InvalidPercentProperyValueErrorMessage = "Property value {0} must be between 0 and 100. Actual property value: {1}.";

        private static string CreateErrorMessage(string propertyName, Int32 propertyValue)
        {
            return String.Format(InvalidPercentProperyValueErrorMessage, propertyName, propertyValue);
        }

        public InvalidPercentPropertyValueException(string propertyName, Int32 propertyValue) :
            base(CreateErrorMessage(propertyName, propertyValue))
        {

        }

        public InvalidPercentPropertyValueException(string propertyName, Int32 propertyValue, Exception innerException) :
            base(CreateErrorMessage(propertyName, propertyValue), innerException)
        {

        }
    }
}

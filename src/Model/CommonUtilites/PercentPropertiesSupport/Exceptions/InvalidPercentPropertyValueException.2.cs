using System;

namespace SyviTec.Model.CommonUtilites.PercentPropertiesSupport.Exceptions
{
    public class InvalidPercentPropertyValueException : Exception
    {
        /// <summary>
        /// Placeholder {0} is the property name and {1} is the rejected value.
        /// </summary>
        private const string InvalidPercentProperyValueErrorMessage = "Property value {0} must be between 0 and 100. Actual property value: {1}.";

        private static string CreateErrorMessage(string propertyName, int propertyValue)
        {
            return string.Format(InvalidPercentProperyValueErrorMessage,
                                 propertyName,
                                 propertyValue);
        }
        /// <summary>
        /// The message names the property and its out-of-range value.
        /// </summary>
        public InvalidPercentPropertyValueException(string propertyName, int propertyValue)
            : base(CreateErrorMessage(propertyName, propertyValue))
        {
        }
        public InvalidPercentPropertyValueException(string propertyName, int propertyValue, Exception innerException)
            : base(CreateErrorMessage(propertyName, propertyValue), innerException)
        {
        }
    }
}

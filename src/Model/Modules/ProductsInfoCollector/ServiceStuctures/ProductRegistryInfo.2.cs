using System;
using System.Reflection;

namespace SyviTec.Model.Modules.ProductsInfoCollector.ServiceStuctures
{
    public struct ProductRegistryInfo
    {
        public string ProductName;
        public string ProductVersion;
        public string ProductStatus;
        public string Localization;
        public string ProductHotfix;

        /// <summary>
        /// Lists each public string field as "Name:value" on its own line, in reflection order,
        /// leaving out null or empty values; an empty struct gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string product = String.Empty;
            Type listItemType = typeof(ProductRegistryInfo);
            FieldInfo[] fields = listItemType.GetFields();

            foreach (var field in fields)
            {
                try
                {
                    string value = (string)field.GetValue(this);
                    if (!String.IsNullOrEmpty(value))
                    {
                        product += String.Format("{0}:{1}" + Environment.NewLine, field.Name, value);
                    }
                }
                catch (Exception e)
                {
                    throw new InvalidCastException(String.Format("An exception occurred during parsing the \"{0}\" field", field.Name), e);
                }
            }

            return product;
        }
    }
}

/*
 * Holds the registry values read for one product and prints them as Name:value lines, one per
 * public field. Fields that are null or empty are skipped, so values that were not read leave no
 * trace.
 */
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

		public override string ToString()
		{
			var result = string.Empty;
			var type = typeof (ProductRegistryInfo);
			var fields = type.GetFields();
			foreach (var fieldInfo in fields)
			{
				try
				{
					var value = (string)fieldInfo.GetValue(this);
					if (!string.IsNullOrEmpty(value))
					{
						result += $"{fieldInfo.Name}:{value}" + Environment.NewLine;
					}
				}
				catch (Exception exc)
				{
					// Any failure reading a field is rethrown with that field's name, so the
					// failing field can be identified.
					throw new InvalidCastException($"An exception occurred during parsing the \"{fieldInfo.Name}\" field", exc);
				}
			}
			return result;
		}
	}
}

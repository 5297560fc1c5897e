using System;

namespace SyviTec.IEF
{
    /// <summary>
    /// Marks a class that ExportSearcher picks up; contractType is the type it is exported as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; private set; }
    }
}

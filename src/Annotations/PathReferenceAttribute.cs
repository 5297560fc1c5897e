using System;

namespace SyviTec.Annotations
{
    /// <summary>
    /// Marks a parameter, field or property whose string value is a path to a file or folder.
    /// Left unsealed so that the AspMvc view markers can derive from it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
    public class PathReferenceAttribute : Attribute
    {
    }
}

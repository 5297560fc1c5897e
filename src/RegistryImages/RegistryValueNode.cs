/*
 * Holds one registry value: its name, type prefix and data, plus an old value and three flags that
 * are set when images are compared. Parse splits an upper-cased value line into these parts with
 * regexes, and ToString turns a node back into a value line with an optional flag prefix. Equality
 * looks only at name, type and data.
 */
namespace SyviTec.RegistryImages
{
    using System;
    using System.Globalization;
    using System.Text;

    using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

    /// <summary>
    /// Представление ключа реестра.
    /// </summary>
    public class RegistryValueNode : IEquatable<RegistryValueNode>
    {
        /// <summary>
        /// Имя ключа.
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// Значение ключа.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Тип ключа.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Старое значение ключа.
        /// </summary>
        public string OldValue { get; set; }

        #region Flags

        /// <summary>
        /// Флаг того, что ключ был добавлен. Применяется при сравнении снимков реестра.
        /// </summary>
        internal bool AddFlag { get; set; }

        /// <summary>
        /// Флаг того, что ключ был удален. Применяется при сравнении снимков реестра.
        /// </summary>
        internal bool RemoveFlag { get; set; }

        /// <summary>
        /// Флаг того, что было значение ключа было изменено. Применяется при сравнении снимков реестра.
        /// </summary>
        internal bool ChangeFlag { get; set; }

        #endregion

        /// <summary>
        /// Конструктор класса RegistryValueNode.
        /// </summary>
        public RegistryValueNode(string name, string typeName, string value)
        {
            ValueName = name;
            TypeName = typeName;
            Value = value;
            // OldValue starts empty rather than null, which the copy constructor depends on when
            // it calls Clone.
            OldValue = string.Empty;

            RemoveFlag = ChangeFlag = AddFlag = false;
        }

        public RegistryValueNode(RegistryValueNode other)
        {
            // String.Clone returns the same instance, so the strings are shared; because strings
            // are immutable the copy still behaves independently. A null field on other throws
            // NullReferenceException.
            ValueName = (string)other.ValueName.Clone();
            TypeName = (string)other.TypeName.Clone();
            Value = (string)other.Value.Clone();
            OldValue = (string)other.OldValue.Clone();

            AddFlag = other.AddFlag;
            RemoveFlag = other.RemoveFlag;
            ChangeFlag = other.ChangeFlag;
        }

        /// <summary>
        /// Example: name Start, type dword, value 00000002 gives `"START"=DWORD:00000002`. An empty
        /// name gives `@=`, and with no type the value is quoted.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ValueName)) sb.AppendFormat("\"{0}\"", ValueName);
            else
            {
                sb.Append("@");
            }

            sb.Append("=");

            if (!string.IsNullOrEmpty(TypeName))
            {
                sb.AppendFormat("{0}:{1}", TypeName, Value);
            }
            else
            {
                sb.AppendFormat("\"{0}\"", Value);
            }

            var flag = string.Empty;
            var oldValue = string.Empty;
            // When several flags are set, the later check wins, so CHANGE takes precedence over
            // REMOVE and REMOVE over ADD.
            if (AddFlag) flag = "[ADD] ";
            if (RemoveFlag) flag = "[REMOVE] ";
            if (ChangeFlag)
            {
                flag = "[CHANGE] ";
                oldValue = string.Format(" ({0})", OldValue);
            }

            // The old value is added after upper-casing, so it keeps its case, as in `[CHANGE]
            // "START"=DWORD:00000002 (1)`.
            return flag + sb.ToString().ToUpper(CultureInfo.InvariantCulture) + oldValue;
        }

        /// <summary>
        /// Разбор строки реестра.
        /// </summary>
        public static RegistryValueNode Parse(string line)
        {
            if (IsRegistryValue(line))
            {
                var name = string.Empty;
                var type = string.Empty;
                var value = string.Empty;

                var paramNameMatch = RegistryImageRegExpressions.ParamNameRegex.Match(line);
                if (paramNameMatch.Success) name = paramNameMatch.Value.After("\"").Before("\"");

                var typeNameMatch = RegistryImageRegExpressions.TypeNameRegex.Match(line);
                // The type is the regex match with its first and last characters removed.
                if (typeNameMatch.Success) type = line.Substring(typeNameMatch.Index + 1, typeNameMatch.Length - 2);

                var strValueMatch = RegistryImageRegExpressions.StrValueRegex.Match(line);
                var nonStrValueMatch = RegistryImageRegExpressions.NonStrValueRegex.Match(line);

                // When both patterns match, the string form is used.
                if (strValueMatch.Success)
                {
                    value = strValueMatch.Value.After("\"").BeforeLast("\"");
                }
                else if (nonStrValueMatch.Success)
                {
                    value = nonStrValueMatch.Value.After(":");
                }

                // Any part whose pattern does not match stays an empty string.
                return new RegistryValueNode(name, type, value);
            }

            // ParseLine checks IsRegistryValue before it calls Parse, so the importer never
            // reaches this throw.
            throw new InvalidCastException(string.Format("The {0} registry value image is not valid.", line));
        }

        public static bool IsRegistryValue(string line)
        {
            return RegistryImageRegExpressions.RegistryValueRegex.IsMatch(line);
        }

        public static bool IsRegistryStringValue(string line)
        {
            return RegistryImageRegExpressions.RegistryStringValueRegex.IsMatch(line);
        }

        #region IEquatable methods

        /// <see cref="System.IEquatable"/>
        public bool Equals(RegistryValueNode other)
        {
            // OldValue and the flags are ignored, so a node marked as changed still equals its
            // unmarked copy; a null argument throws NullReferenceException.
            return ValueName == other.ValueName
                && TypeName == other.TypeName
                && Value == other.Value;
        }

        #endregion
#pragma warning restore 1591
    }
}

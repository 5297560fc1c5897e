/*
 * Rebuilds a RegistryTreeImage from the lines of a registry export text. The import loop walks
 * Lines with one enumerator, skips empty lines and the header, and lets ReadLineToEnd join
 * continuation lines into one logical line. Each logical line is upper-cased and passed to
 * ParseLine. ParseLine adds each key line under its root hive and remembers that key in
 * _lastRegKey, so every value line is attached to the most recent key before it.
 */
namespace SyviTec.RegistryImages
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

    /// <summary>
    /// Класс для импорта снимка системного реестра из текстового представления.
    /// </summary>
    public class RegistryTreeImageFromTextImporter : IRegistryTreeImageImporter
    {
        /// <summary>
        /// Текст снимка.
        /// </summary>
        public IEnumerable<string> Lines { get; set; }

        /// <summary>
        /// Последний разобранный ключ реестра.
        /// </summary>
        private RegistryKeyNode _lastRegKey;

        /// <summary>
        /// Символ конца многострочного бинарного значения реестра.
        /// </summary>
        private const string MultilineBinaryValueEndSymbol = "\\";

        /// <summary>
        /// Символ конца однострочного строкового значения.
        /// </summary>
        private const string SinglelineStringValueEndSymbol = "\"";

        public RegistryTreeImage ImporRegistryTreeImage()
        {
            var image = new RegistryTreeImage();
            // ReadLineToEnd shares this enumerator and may advance it past continuation lines, so
            // the loop's next MoveNext continues after the last line that was consumed.
            var linesEnum = Lines.GetEnumerator();
            while (linesEnum.MoveNext())
            {
                var line = string.Empty;

                if (string.IsNullOrEmpty(linesEnum.Current))
                {
                    continue;
                }

                // IsMatch is not anchored, so a header phrase anywhere in a line causes the whole
                // line to be skipped.
                var headerRegEx = new Regex("Windows Registry Editor Version.*");
                if (headerRegEx.IsMatch(linesEnum.Current))
                {
                    continue;
                }

                // For example, `"A"=hex:01,\` followed by `  02` gives `"A"=hex:01,02`, as long as
                // the second line is not itself taken as a continuation.
                ReadLineToEnd(linesEnum, ref line);

                // The whole line is upper-cased, including value data, so imported names and
                // values never keep their original case.
                ParseLine(image, line.ToUpper(CultureInfo.InvariantCulture));
            }

            return image;
        }

        private static void ReadLineToEnd(IEnumerator<string> linesEnum, ref string line)
        {
            do
            {
                // The test is made on the untrimmed line, so a space after the trailing backslash
                // turns the line into a final line.
                if (linesEnum.Current != null && linesEnum.Current.EndsWith(MultilineBinaryValueEndSymbol))
                {
                    line += linesEnum.Current.Trim().Before(MultilineBinaryValueEndSymbol);
                }
                else if (linesEnum.Current != null && !linesEnum.Current.EndsWith(SinglelineStringValueEndSymbol) && RegistryValueNode.IsRegistryStringValue(linesEnum.Current))
                {
                    // A string value line that does not end with a quote is treated as unfinished;
                    // it is appended trimmed, with no separator, and reading goes on.
                    line += linesEnum.Current.Trim();
                }
                else
                {
                    // An empty accumulator means this is a single line, which is taken on its own
                    // without joining.
                    if (string.IsNullOrEmpty(line))
                    {
                        if (linesEnum.Current != null) line = linesEnum.Current.Trim();
                        break;
                    }

                    if (linesEnum.Current != null) line += linesEnum.Current.Trim();
                    break;
                }
            }
            while (linesEnum.MoveNext());
        }

        private void ParseLine(RegistryTreeImage image, string line)
        {
            // Any line that is neither a key nor a value stops the whole import with an
            // ArgumentException.
            if (!RegistryKeyNode.IsRegistryKeyNodeImage(line) && !RegistryValueNode.IsRegistryValue(line)) throw new ArgumentException(string.Format("Registry image contains invalid line: \"{0}\".", line));

            if (RegistryKeyNode.IsRegistryKeyNodeImage(line))
            {
                var rootKey = image.GetHkeyForPath(line);
                if (rootKey == null) throw new InvalidOperationException(string.Format("Invalid HKEY in registry image line: \"{0}\".", line));
                // The key returned here becomes the target for the value lines that follow, until
                // the next key line replaces it.
                _lastRegKey = rootKey.AddChildKey(line);
            }
            else if (RegistryValueNode.IsRegistryValue(line))
            {
                if (_lastRegKey != null)
                {
                    var parsedValue = RegistryValueNode.Parse(line);
                    _lastRegKey.Values.Add(parsedValue);
                }
                else
                {
                    throw new InvalidOperationException("Registry image cannot begin with registry value image line.");
                }
            }
        }
    }
}

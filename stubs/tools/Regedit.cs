// A stand-in for regedit.exe, used when running under Mono on Linux: `regedit.exe /e "file.reg" "KEY"`
// exports KEY of Mono's registry with its subkeys as registry-editor text (UTF-16LE with BOM).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace StandIn
{
    public static class Regedit
    {
        /// <summary>
        /// Exit code 0 when the file is written; 1 on bad arguments or a missing key, with no file
        /// written.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3 || !(args[0].Equals("/e", StringComparison.OrdinalIgnoreCase) || args[0].Equals("-e", StringComparison.OrdinalIgnoreCase)))
            {
                Console.Error.WriteLine("Usage: regedit.exe /e \"file.reg\" \"KEY\"");
                return 1;
            }

            var fileName = args[1];
            var keyPath = args[2].TrimEnd('\\');

            using (var key = OpenKey(keyPath))
            {
                if (key == null)
                {
                    Console.Error.WriteLine("Cannot export {0}: Error accessing the registry. The key {1} does not exist.", fileName, args[2]);
                    return 1;
                }

                var text = new StringBuilder();
                text.Append("Windows Registry Editor Version 5.00\r\n\r\n");
                WriteKey(key, text);

                File.WriteAllText(fileName, text.ToString(), new UnicodeEncoding(false, true));
            }

            return 0;
        }

        private static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase)
        {
            { "HKLM", Registry.LocalMachine },
            { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
            { "HKCU", Registry.CurrentUser },
            { "HKEY_CURRENT_USER", Registry.CurrentUser },
            { "HKCR", Registry.ClassesRoot },
            { "HKEY_CLASSES_ROOT", Registry.ClassesRoot },
            { "HKU", Registry.Users },
            { "HKEY_USERS", Registry.Users },
            { "HKCC", Registry.CurrentConfig },
            { "HKEY_CURRENT_CONFIG", Registry.CurrentConfig }
        };

        /// <summary>
        /// A bare hive name opens the hive itself; null for an unknown hive or a missing key.
        /// </summary>
        private static RegistryKey OpenKey(string keyPath)
        {
            var separator = keyPath.IndexOf('\\');
            var hiveName = separator < 0 ? keyPath : keyPath.Substring(0, separator);

            RegistryKey hive;
            if (!Hives.TryGetValue(hiveName, out hive))
            {
                return null;
            }

            return separator < 0 ? hive : hive.OpenSubKey(keyPath.Substring(separator + 1));
        }

        /// <summary>
        /// The key line, its values (the default one first) and a blank line, then each subkey
        /// the same way, in name order.
        /// </summary>
        private static void WriteKey(RegistryKey key, StringBuilder text)
        {
            text.Append('[').Append(key.Name).Append("]\r\n");

            var valueNames = key.GetValueNames().OrderBy(name => name.Length == 0 ? 0 : 1);
            foreach (var valueName in valueNames)
            {
                text.Append(valueName.Length == 0 ? "@" : Quote(valueName)).Append('=');
                text.Append(FormatValue(key.GetValueKind(valueName), key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames)));
                text.Append("\r\n");
            }

            text.Append("\r\n");

            foreach (var subKeyName in key.GetSubKeyNames().OrderBy(name => name, StringComparer.OrdinalIgnoreCase))
            {
                using (var subKey = key.OpenSubKey(subKeyName))
                {
                    if (subKey != null)
                    {
                        WriteKey(subKey, text);
                    }
                }
            }
        }

        /// <summary>
        /// Each hex form stays on one line (regedit wraps long ones with "\"), so every value is
        /// one line for GSI's registry image importer whatever its name holds.
        /// </summary>
        private static string FormatValue(RegistryValueKind kind, object value)
        {
            switch (kind)
            {
                case RegistryValueKind.String:
                    var text = (string)value;
                    // A line break would split the value line, so such a string is written as REG_SZ bytes.
                    return text.IndexOfAny(new[] { '\r', '\n' }) < 0 ? Quote(text) : "hex(1):" + Hex(Encoding.Unicode.GetBytes(text + "\0"));
                case RegistryValueKind.ExpandString:
                    return "hex(2):" + Hex(Encoding.Unicode.GetBytes((string)value + "\0"));
                case RegistryValueKind.MultiString:
                    return "hex(7):" + Hex(Encoding.Unicode.GetBytes(string.Concat(((string[])value).Select(item => item + "\0")) + "\0"));
                case RegistryValueKind.DWord:
                    return "dword:" + unchecked((uint)Convert.ToInt32(value)).ToString("x8");
                case RegistryValueKind.QWord:
                    return "hex(b):" + Hex(BitConverter.GetBytes(Convert.ToInt64(value)));
                case RegistryValueKind.Binary:
                    return "hex:" + Hex((byte[])value);
                default:
                    var bytes = value as byte[];
                    return bytes != null ? "hex(0):" + Hex(bytes) : Quote(Convert.ToString(value));
            }
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Hex(byte[] bytes)
        {
            return string.Join(",", bytes.Select(b => b.ToString("x2")));
        }
    }
}

/*
 * Turns a registry tree image into lines in registry export format. A header comes first, then the
 * four hives in a fixed order, each written depth first with a parent block before its subkeys.
 */
namespace SyviTec.RegistryImages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RegistryTreeImageToTextExporter : IRegistryTreeImageExporter
    {
        /// <summary>
        /// Text that represents the registry tree image.
        /// </summary>
        public List<string> Text { get; private set; }

        public void ExportRegistryTreeImage(RegistryTreeImage image)
        {
            // A new list is made on every call, so a list a caller took from an earlier export is
            // left as it was.
            Text = new List<string>();
            // The header already ends with a newline, so writing it line by line puts a blank line
            // after it, which the importer skips.
            Text.Add("Windows Registry Editor Version 5.00" + Environment.NewLine);
            InnerExportRegistryTreeImageToLines(image, Text);
        }

        private void InnerExportRegistryTreeImageToLines(RegistryTreeImage image, List<string> lines)
        {
            InnerExportRegistryKeyImageToLines(image.HKEY_CLASSES_ROOT, lines);
            InnerExportRegistryKeyImageToLines(image.HKEY_CURRENT_CONFIG, lines);
            InnerExportRegistryKeyImageToLines(image.HKEY_CURRENT_USER, lines);
            InnerExportRegistryKeyImageToLines(image.HKEY_LOCAL_MACHINE, lines);
        }

        private void InnerExportRegistryKeyImageToLines(RegistryKeyNode key, List<string> lines)
        {
            // Each key block is its key line, then its values, then a blank line separator, and
            // only after that its subkeys.
            lines.Add(key.ToString());
            lines.AddRange(key.Values.Select(value => value.ToString()));
            lines.Add(string.Empty);

            foreach (var subKey in key.SubKeys)
            {
                InnerExportRegistryKeyImageToLines(subKey, lines);
            }
        }
    }
}

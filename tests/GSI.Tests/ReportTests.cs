/*
 * Tests the report pieces that act on collected data: the packer that zips a report folder, and
 * the registry image model. The image tests cover importing .reg text, finding, copying and
 * removing keys, and exporting the difference between two images. Import builds an image from
 * in-memory lines, so those tests need no input file. The packer and difference tests create their
 * own temp files and delete them.
 */
using System;
using System.IO;
using System.Linq;
using SyviTec.Model;
using SyviTec.RegistryImages;
using Xunit;

namespace GSI.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Feeds the lines to RegistryTreeImage.Import through the text importer, one array element
        /// per .reg line.
        /// </summary>
        private static RegistryTreeImage Import(params string[] lines)
        {
            return RegistryTreeImage.Import(new RegistryTreeImageFromTextImporter { Lines = lines });
        }

        [Fact]
        public void PackerRenamesForbiddenFileTypesInTheReport()
        {
            var folder = Path.Combine(Path.GetTempPath(), "gsi-pack-" + Guid.NewGuid().ToString("N"));
            var report = folder + ".zip";
            Directory.CreateDirectory(folder);
            try
            {
                // Only the registry and executable files get .txt appended. The extension check
                // ignores case, as b.EXE shows, and the new name keeps the original case.
                foreach (var name in new[] { "a.reg", "b.EXE", "c.txt" })
                    File.WriteAllText(Path.Combine(folder, name), name);

                GsiRun.CreateResolver().Resolve<IGsiReportPacker>().CreateReportArchive(folder, report);

                Assert.Equal(new[] { "a.reg.txt", "b.EXE.txt", "c.txt" }, GsiRun.ReadZip(report).Keys.OrderBy(key => key));
            }
            finally
            {
                // Cleanup runs even when the assertion fails. The zip is deleted separately
                // because it sits beside the folder, not inside it.
                Directory.Delete(folder, true);
                File.Delete(report);
            }
        }

        [Fact]
        public void PackerRejectsMissingReportFolder()
        {
            var packer = GsiRun.CreateResolver().Resolve<IGsiReportPacker>();
            var missing = Path.Combine(Path.GetTempPath(), "gsi-missing-" + Guid.NewGuid().ToString("N"));

            // Asking to pack a folder that does not exist makes CreateReportArchive throw
            // DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => packer.CreateReportArchive(missing, missing + ".zip"));
        }

        [Fact]
        public void ImportReadsKeysAndValuesIncludingContinuedBinaryLines()
        {
            // The trailing backslash continues the hex data onto the next line, and import joins
            // both parts into one value. Names and data are upper-cased, and values keep their
            // order from the file.
            var image = Import("Windows Registry Editor Version 5.00", "",
                @"[HKEY_LOCAL_MACHINE\Software\GsiTest]",
                "\"Name\"=\"Gsi Value\"",
                "\"Bin\"=hex:01,02,\\",
                "  03,04",
                "@=dword:00000001");

            // Lookups take the bracketed, upper-case key path.
            var key = image.FindKeyNode(@"[HKEY_LOCAL_MACHINE\SOFTWARE\GSITEST]");
            Assert.Equal(new[] { "\"NAME\"=\"GSI VALUE\"", "\"BIN\"=HEX:01,02,03,04", "@=DWORD:00000001" },
                key.Values.Select(value => value.ToString()));
        }

        [Theory]
        [InlineData(@"[HKEY_NOWHERE\Software]", typeof(InvalidOperationException))]
        [InlineData("not a registry line", typeof(ArgumentException))]
        [InlineData("\"Name\"=\"value\"", typeof(InvalidOperationException))]
        public void ImportRejectsInvalidImages(string line, Type error)
        {
            // A valid import runs before each bad one, so the value-only line must still fail; no
            // key carries over from an earlier import.
            Import(@"[HKEY_LOCAL_MACHINE\Software\GsiTest]");

            Assert.IsType(error, Record.Exception(() => Import(line)));
        }

        [Fact]
        public void KeyTreeFindsCopiesAndRemovesKeysByTheirWholePath()
        {
            // AddChildKey with a full path creates the nodes between the root and the leaf, so
            // Software and GsiTest exist without being added themselves.
            var tree = new RegistryKeyNode("HKEY_CURRENT_USER");
            var deep = tree.AddChildKey(@"[HKEY_CURRENT_USER\Software\GsiTest\Deep]");
            tree.AddChildKey(@"[HKEY_CURRENT_USER\Software\Other]");

            Assert.Same(deep, tree.FindChild(deep));

            var copy = new RegistryKeyNode("HKEY_CURRENT_USER");
            // Adding the found Software node under another root makes its whole subtree, down to
            // Deep, findable there.
            copy.AddChildKey(tree.FindChild(@"[HKEY_CURRENT_USER\Software]"));
            Assert.NotNull(copy.FindChild(@"[HKEY_CURRENT_USER\Software\GsiTest\Deep]"));

            // Removing Deep leaves its parent GsiTest and the sibling branch Other in place.
            tree.RemoveChild(@"[HKEY_CURRENT_USER\Software\GsiTest\Deep]");
            Assert.Null(tree.FindChild(@"[HKEY_CURRENT_USER\Software\GsiTest\Deep]"));
            Assert.NotNull(tree.FindChild(@"[HKEY_CURRENT_USER\Software\GsiTest]"));
            Assert.NotNull(tree.FindChild(@"[HKEY_CURRENT_USER\Software\Other]"));
        }

        [Fact]
        public void DifferenceExportMarksAddedChangedAndRemovedEntries()
        {
            var before = Import(@"[HKEY_CURRENT_USER\Software\GsiTest]", "\"Kept\"=\"same\"", "\"Changed\"=\"old\"",
                "\"Removed\"=dword:00000001", @"[HKEY_CURRENT_USER\Software\GsiTest\Gone]");
            var after = Import(@"[HKEY_CURRENT_USER\Software\GsiTest]", "\"Kept\"=\"same\"", "\"Changed\"=\"new\"",
                "\"Added\"=\"x\"", @"[HKEY_CURRENT_USER\Software\GsiTest\New]");
            var file = "gsi-difference-" + Guid.NewGuid().ToString("N") + ".txt";

            // The exported difference marks each entry with [ADD], [REMOVE] or [CHANGE]. A change
            // shows the new value followed by the old one in parentheses.
            new RegistryTreeImageToFileExporter(file).ExportRegistryTreeImage(RegistrtryDifference.GetTreeDifference(before, after));

            // Lines are trimmed so the checks ignore any indentation, and the file is deleted
            // before the asserts run.
            var text = File.ReadAllLines(file).Select(line => line.Trim()).ToList();
            File.Delete(file);
            Assert.Contains("[CHANGE] \"CHANGED\"=\"NEW\" (OLD)", text);
            Assert.Contains("[REMOVE] \"REMOVED\"=DWORD:00000001", text);
            Assert.Contains("[ADD] \"ADDED\"=\"X\"", text);
            Assert.Contains(@"[REMOVE] [HKEY_CURRENT_USER\SOFTWARE\GSITEST\GONE]", text);
            Assert.Contains(@"[ADD] [HKEY_CURRENT_USER\SOFTWARE\GSITEST\NEW]", text);
            // Values that are equal in both images are left out entirely.
            Assert.DoesNotContain(text, line => line.Contains("KEPT"));
        }
    }
}

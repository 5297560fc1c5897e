using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace GSI.Tests
{
    /// <summary>
    /// Registry values and files a test puts in place; Dispose undoes each step in reverse: it restores
    /// the earlier values and file contents and removes every key, folder and file that did not exist before.
    /// </summary>
    internal sealed class TestInput : IDisposable
    {
        /// <summary>
        /// The first four characters of a key choose the hive, and character five is skipped as the
        /// separator. For example, @"HKLM\SOFTWARE\X" gives LocalMachine and "SOFTWARE\X". Any
        /// other prefix throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>
        {
            { "HKLM", Registry.LocalMachine }, { "HKCU", Registry.CurrentUser }, { "HKCR", Registry.ClassesRoot }
        };

        private readonly List<Action> _undo = new List<Action>();

        public void SetValue(string key, string name, object value)
        {
            var hive = Hives[key.Substring(0, 4)];
            var path = key.Substring(5);
            var parts = path.Split('\\');
            // Finds the shortest prefix of the path that does not exist yet. For A\B\C where only
            // A exists, the result is "A\B". It is null when the whole path already exists.
            var createdTop = Enumerable.Range(1, parts.Length).Select(i => string.Join("\\", parts, 0, i))
                .FirstOrDefault(prefix => { using (var existing = hive.OpenSubKey(prefix)) return existing == null; });
            using (var created = hive.CreateSubKey(path))
            {
                if (createdTop != null)
                {
                    // Deleting the topmost new key also removes the value written below, so
                    // nothing else needs restoring.
                    _undo.Add(() => hive.DeleteSubKeyTree(createdTop, false));
                }
                else
                {
                    // Reads the value without expanding environment names, so an expandable string
                    // is restored with its raw text and its original kind.
                    var old = created.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    var oldKind = old == null ? RegistryValueKind.Unknown : created.GetValueKind(name);
                    _undo.Add(() =>
                    {
                        // Reopens the key for writing when the step runs; the null checks let it
                        // pass if the key is already gone.
                        using (var restored = hive.OpenSubKey(path, true))
                        {
                            if (old == null)
                                restored?.DeleteValue(name, false);
                            else
                                restored?.SetValue(name, old, oldKind);
                        }
                    });
                }
                created.SetValue(name, value);
            }
        }

        public string WriteFile(string path, string text)
        {
            return WriteFile(path, new UTF8Encoding(false).GetBytes(text));
        }

        public string WriteFile(string path, byte[] content)
        {
            // Walks up from the file's folder until the parent exists. For /a/b/c/f.txt where only
            // /a exists, createdTop ends as /a/b.
            var createdTop = Path.GetDirectoryName(path);
            while (!Directory.Exists(Path.GetDirectoryName(createdTop)))
            {
                createdTop = Path.GetDirectoryName(createdTop);
            }
            if (!Directory.Exists(createdTop))
            {
                _undo.Add(() =>
                {
                    // Checks again when the step runs so that Dispose does not throw for a folder
                    // that is already gone.
                    if (Directory.Exists(createdTop))
                        Directory.Delete(createdTop, true);
                });
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Keeps the previous bytes so the undo step can write them back exactly.
            var old = File.Exists(path) ? File.ReadAllBytes(path) : null;
            File.WriteAllBytes(path, content);
            _undo.Add(() =>
            {
                if (old == null)
                    File.Delete(path);
                else
                    File.WriteAllBytes(path, old);
            });
            return path;
        }

        public void Dispose()
        {
            // Reverse order matters. After two writes to one file, the second step restores the
            // first write's bytes and then the first step restores the original. A file's step
            // also runs before its new folder is deleted. An exception in any step stops the steps
            // that remain.
            for (var i = _undo.Count - 1; i >= 0; i--)
            {
                _undo[i]();
            }
        }
    }
}

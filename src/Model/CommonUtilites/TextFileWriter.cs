/*
 * Writes lines to a file as UTF-8, replacing any existing content; Encoding.UTF8 puts a byte order
 * mark first.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    internal class TextFileWriter: ITextFileWriter
    {
        public TextFileWriter()
        {
        }

        public void WriteTextLinesToFile(string filename, IEnumerable<string> textLines)
        {
            File.WriteAllLines(filename, textLines.ToArray(), Encoding.UTF8);
        }
    }
}

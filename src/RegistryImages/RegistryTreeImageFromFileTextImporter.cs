/*
 * Loads a registry image from a file. It reads every line and hands them to a text importer held
 * in a field, which does the parsing.
 */
using System.IO;

namespace SyviTec.RegistryImages
{
    public class RegistryTreeImageFromFileTextImporter : IRegistryTreeImageImporter
    {
        public string FileName { get; set; }

        private readonly RegistryTreeImageFromTextImporter _textImporter = new RegistryTreeImageFromTextImporter();

        public RegistryTreeImageFromFileTextImporter(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// throws FileIOPermission, ArgumentException, PathTooLongException, FileNotFoundException
        /// </summary>
        public RegistryTreeImage ImporRegistryTreeImage()
        {
            // A missing file is reported before any read is attempted, with the file name in the
            // message.
            if (!System.IO.File.Exists(FileName))
                throw new FileNotFoundException(string.Format("Can't open file \"{0}\"!", FileName));

            string[] fileContent = System.IO.File.ReadAllLines(FileName);

            // The lines are replaced on each call, so one instance can import again after FileName
            // changes.
            _textImporter.Lines = fileContent;

            return _textImporter.ImporRegistryTreeImage();
        }


    }

}

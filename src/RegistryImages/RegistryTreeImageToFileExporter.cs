/*
 * Writes a registry tree image to a text file. It creates the target directory when one is
 * missing, asks the text exporter for the lines, and writes them to FileName.
 */
namespace SyviTec.RegistryImages
{
    using System.IO;

    /// <summary>
    /// Класс экспорта реестра в текстовый файл.
    /// </summary>
    public class RegistryTreeImageToFileExporter : IRegistryTreeImageExporter
    {
        /// <summary>
        /// Конструктор класса RegistryTreeImageToFileExporter.
        /// </summary>
        public RegistryTreeImageToFileExporter(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Имя файла экспорта реестра.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The instance is reused for every export, and its Text is replaced on each call.
        /// </summary>
        private readonly RegistryTreeImageToTextExporter _textExporter = new RegistryTreeImageToTextExporter();

        public void ExportRegistryTreeImage(RegistryTreeImage image)
        {
            var dir = Path.GetDirectoryName(FileName);
            // For a bare file name GetDirectoryName returns an empty string, so nothing is created
            // and the file goes to the current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);

            _textExporter.ExportRegistryTreeImage(image);
            // WriteAllLines overwrites any existing file of that name.
            File.WriteAllLines(FileName, _textExporter.Text.ToArray());
        }
    }
}

/*
 * Writes a registry tree image out as registry editor text, into memory or to a file.
 */
namespace SyviTec.RegistryImages
{
    public interface IRegistryTreeImageExporter
    {
        void ExportRegistryTreeImage(RegistryTreeImage image);
    }
}

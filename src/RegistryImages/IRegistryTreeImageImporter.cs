/*
 * Reads a registry tree image from registry editor text, held in memory or in a file.
 */
namespace SyviTec.RegistryImages
{
    public interface IRegistryTreeImageImporter
    {
        RegistryTreeImage ImporRegistryTreeImage();
    }
}

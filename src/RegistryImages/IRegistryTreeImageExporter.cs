namespace SyviTec.RegistryImages
{
    public interface IRegistryTreeImageExporter
    {
        void ExportRegistryTreeImage(RegistryTreeImage image);
    }
}

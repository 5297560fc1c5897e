/*
 * Pairs a registry key path with the base name of the .reg file it is exported to; the setters are
 * private, so the constructor fixes both values.
 */
namespace SyviTec.Model.Modules.RegistryDataExtractionModules.ServiceStuctures
{
	public struct RegistryDataExtractionInfo
	{
		public RegistryDataExtractionInfo(string exportFileName, string registryPath) : this()
		{
			this.ExportFileName = exportFileName;
			this.RegistryPath = registryPath;
		}

		public string RegistryPath { get; private set; }
		public string ExportFileName { get; private set; }
	}
}

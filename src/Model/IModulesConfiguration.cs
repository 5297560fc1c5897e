/*
 * Looks up, by module name, whether a module is enabled and what its settings are.
 */
namespace SyviTec.Model
{
	public interface IModulesConfiguration
	{
		bool IsModuleEnabled(string moduleName);

		IDataCollectorSettings GetModuleSettings(string moduleName);
	}
}

/*
 * Supplies the collection module instances to run, together with the configuration saying which
 * modules are enabled.
 */
using System.Collections.Generic;
using SyviTec.Model.CommonInterfaces;

namespace SyviTec.Model
{
	public interface IDataCollectionModulesProvider
	{
		IEnumerable<IModule> GetDataCollectorInstances();

		IModulesConfiguration ModulesSettings { get; }
	}
}

/*
 * Builds the list of data collection modules to run. It finds the exported types in the executing
 * assembly and keeps those the configuration enables by their simple type name. Each kept type is
 * constructed through reflection, with constructor arguments supplied by the dependency resolver,
 * and the results are ordered by priority. A type that has no parameterless constructor and does
 * not have exactly one public constructor is dropped silently instead of failing the whole list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;

namespace SyviTec.Model
{
    internal class DataCollectionModulesProvider : IDataCollectionModulesProvider
    {
        public IModulesConfiguration ModulesSettings => _modulesConfiguration;

        private readonly IModulesConfiguration _modulesConfiguration;
        private readonly IDependencyResolver _dependencyResolver;

        public DataCollectionModulesProvider(IModulesConfiguration modulesConfiguration, IDependencyResolver dependencyResolver)
        {
            _modulesConfiguration = modulesConfiguration;
            _dependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// Returns a materialized list sorted ascending by Priority. OrderBy is stable, so modules
        /// with equal priority keep the order in which the assembly's types were enumerated.
        /// Exceptions from the resolver or from a module constructor are not caught here and
        /// propagate to the caller.
        /// </summary>
        public IEnumerable<IModule> GetDataCollectorInstances()
        {
            var exportSearcher = new ExportSearcher();
            var exportedModules = exportSearcher.Search();
            var knownModules = exportedModules
                .Where(t => _modulesConfiguration.IsModuleEnabled(GetModuleConfigName(t)))
                .Select(InstantiateDataExtractionModule)
                .Where(it => it != null)
                .OrderBy(module => module.Priority)
                .ToList();
            return knownModules;
        }

        /// <summary>
        /// The configuration key is the bare type name without its namespace, so two exported types
        /// named alike in different namespaces share one setting.
        /// </summary>
        private static string GetModuleConfigName(System.Type collectorModuleType)
        {
            return collectorModuleType.Name;
        }

        /// <summary>
        /// A parameterless public constructor wins outright. Otherwise the type must have exactly
        /// one public instance constructor, and each of its parameters is resolved by type in
        /// declaration order. Zero or several public constructors give null, which the caller
        /// filters out. A type that does not implement IModule fails the cast with
        /// InvalidCastException.
        /// </summary>
        private IModule InstantiateDataExtractionModule(System.Type dataExtractorType)
        {
            ConstructorInfo constructor = dataExtractorType.GetConstructor(System.Type.EmptyTypes);
            object[] dependencies;
            if (constructor != null)
            {
                dependencies = new object[0];
            }
            else
            {
                var constructors = dataExtractorType.GetConstructors(
                    BindingFlags.Public | BindingFlags.Instance);
                if (constructors?.Length != 1)
                {
                    return null;
                }

                constructor = constructors[0];
                var resolvedParameters = constructor.GetParameters();
                int dependenciesLength = resolvedParameters == null ? 0 : resolvedParameters.Length;
                dependencies = new object[dependenciesLength];
                for (int i = 0; i < dependencies.Length; i++)
                {
                    var paramType = resolvedParameters[i].ParameterType;
                    dependencies[i] = _dependencyResolver.Resolve(paramType);
                }
            }
            var module = (IModule)constructor.Invoke(dependencies);
            return module;
        }
    }
}

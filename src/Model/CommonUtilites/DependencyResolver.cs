/*
 * Maps a requested type to a registered implementation type and builds the implementation by
 * constructor injection. Resolve takes the implementation's single public constructor and resolves
 * each parameter type recursively through the generic Resolve<T>. It then invokes the constructor
 * and caches the result, so later resolves of that implementation return the same object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SyviTec.Model.CommonUtilites
{
    public class DependencyResolver : IDependencyResolver
    {
        private Dictionary<Type, Type> _resolveTypesMap = new Dictionary<Type, Type>();
        private Dictionary<Type, object> _singletonInstances = new Dictionary<Type, object>();

        public void Register<T, Impl>()
        {
            // Dictionary.Add throws ArgumentException if T is registered twice.
            _resolveTypesMap.Add(typeof(T), typeof(Impl));
        }

        public T Resolve<T>() where T : class
        {
            var type = typeof(T);
            return (T)Resolve(type);
        }

        public object Resolve(Type dependencyType)
        {
            // Throws KeyNotFoundException for any unregistered type, including a constructor
            // parameter type that was never registered.
            var type = _resolveTypesMap[dependencyType];
            object instance;

            // The cache is keyed by implementation type, so two requested types registered to one
            // implementation share a single instance.
            if (_singletonInstances.TryGetValue(type, out instance))
            {
                return instance;
            }
            else
            {
                var constructors = type.GetConstructors();

                // Exactly one public constructor is required; zero or several throw.
                if (constructors==null || constructors.Length != 1)
                    throw new Exception($"Don't know how to construct object of type {type.FullName}, expected 1 public constructor, but found {constructors?.Length}");

                var parameters = constructors[0].GetParameters();
                var types = new Type[parameters.Length];
                for (int i = 0; i < types.Length; i++)
                {
                    types[i] = parameters[i].ParameterType;
                }

                var parameterObjects = new object[types.Length];
                for (int i = 0; i < parameterObjects.Length; i++)
                {
                    // The parameterless "Resolve" lookup finds the generic Resolve<T>, whose class
                    // constraint makes MakeGenericMethod reject value-type parameters with
                    // ArgumentException.
                    var method = GetType().GetMethod("Resolve", Type.EmptyTypes);
                    var target = method.MakeGenericMethod(types[i]);

                    parameterObjects[i] = target.Invoke(this, new object[] { });
                }
                instance = constructors[0].Invoke(parameterObjects);
                // The instance is cached only after its constructor returns, once all of its
                // dependencies have been built.
                _singletonInstances.Add(type, instance);
                return instance;
            }
            
        }
    }
}

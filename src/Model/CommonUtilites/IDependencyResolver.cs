/*
 * Resolves service instances either by generic type parameter or by runtime Type.
 */
using System;

namespace SyviTec.Model.CommonUtilites
{
	public interface IDependencyResolver
	{
		T Resolve<T>() where T : class;

		object Resolve(Type dependencyType);
	}
}

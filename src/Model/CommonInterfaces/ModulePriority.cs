/*
 * Orders module importance from Critical (0) down to Low (3).
 */
namespace SyviTec.Model.CommonInterfaces
{
	public enum ModulePriority
	{
		Critical = 0,
		High = 1,
		Medium = 2,
		Low = 3
	}
}

/*
 * Per-module settings: a read-only module name plus a mutable enabled flag.
 */
namespace SyviTec.Model
{
	public interface IDataCollectorSettings
	{
		string ModuleName { get; }

		bool Enabled { get; set; }
	}
}

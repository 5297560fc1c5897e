/*
 * Read-only flag that long-running collection code checks to stop cooperatively.
 */
namespace SyviTec.Model
{
	public interface ICancelProvider
	{
		bool IsCancelRequested { get; }
	}
}

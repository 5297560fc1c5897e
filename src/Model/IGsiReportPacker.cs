/*
 * Declares preparing a report path and packing a reports directory into an archive there.
 */
namespace SyviTec.Model
{
	public interface IGsiReportPacker
	{
		void PrepareToWriteReport(string reportPath);

		void CreateReportArchive(string reportsDirectory, string reportPath);
	}
}

/*
 * Host names of the update source and activation server, as string constants.
 */
namespace SyviTec.Model.CommonUtilites
{
	public static class Urls
	{
		public const string DaldarioPublicUpdateSource = "update-source.example";
		public const string DaldarioActivationServer = "licensing.example";
	}
}

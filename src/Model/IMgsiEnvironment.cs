/*
 * Exposes the tool's executable, settings, temp and DLL-cache paths, operations to create and
 * clear the temp environment, and culture-specific EULA file lookup.
 */
using System.Globalization;

namespace SyviTec.Model
{
	public interface IMgsiEnvironment
	{
		string CurrentExecutableAssemblyPath { get; }

		void ClearTempEnvironment();

		void CreateTempEnvironment();

		void ClearTemp();

		string GetLocalizedEulaFilePath(CultureInfo uiCultureInfo);

		string GeneralSettingsFile { get; }

		string TempPath { get; }

		string DllCachePath { get; }

		string RootTempPath { get; }

		string OldGsiExePath { get; }
	}
}

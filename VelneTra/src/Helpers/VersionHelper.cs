/*
 * Reports the running assembly's product version from its file version info, and the database
 * version obtained through the application context's evidence facade.
 */
using System.Reflection;

namespace VelneTra.Helpers
{
	internal static class VersionHelper
	{
		internal static string GetVersion()
		{
			Assembly a = Assembly.GetExecutingAssembly();
			var version = System.Diagnostics.FileVersionInfo.GetVersionInfo(a.Location);
			return version.ProductVersion;
		}

		internal static string GetDatabaseVersion()
		{
			return Context.AppContext.GetInstance().EvidenceFacade.GetDbVersion();
		}
	}
}

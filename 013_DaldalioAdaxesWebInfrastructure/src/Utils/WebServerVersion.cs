/*
 * Derives a version token from the last write time of the executing assembly's file, as UTC
 * file-time ticks in invariant digits, computed once per instance and cached.
 */
using Daldalio.Adaxes.Web.Core.Utils;
using System.Globalization;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils
{
	public class WebServerVersion : IWebServerVersion
	{
		private string versionHash;

		public string GetHash()
		{
			if (versionHash == null)
			{
				var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
				var version = assemblyFile.LastWriteTime;
				versionHash = version.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
			}

			return versionHash;
		}
	}
}

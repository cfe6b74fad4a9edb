namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Provides access to information about current Web Server version.
	/// </summary>
	public interface IWebServerVersion
	{
		/// <summary>
		/// Gets a hash for the current Web Server version.
		/// </summary>
		string GetHash();
	}
}

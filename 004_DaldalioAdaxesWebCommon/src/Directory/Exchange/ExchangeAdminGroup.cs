/*
 * Immutable pair of an administrative group's ADS path and its full display name, built by the
 * managed domain wrapper.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeAdminGroup
	{
		private string path;
		private string displayName;

		public ExchangeAdminGroup(string path, string displayName)
		{
			this.path = path;
			this.displayName = displayName;
		} 

		public string Path
		{
			get
			{
				return path;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}
	}
}

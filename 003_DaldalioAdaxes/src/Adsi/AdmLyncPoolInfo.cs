/*
 * Builds a read-only pool description from a directory search result: Fqdn comes from dnsHostName,
 * and DisplayName comes from msRTCSIP-PoolDisplayName when that attribute is present.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	[Guid("2D8FC6B2-96D5-4B17-8FBD-76393F15F35A")]
	[ComVisible(true)]
	public class AdmLyncPoolInfo : IAdmLyncPoolInfo
	{
		private string fqdn = string.Empty;

		private string displayName = string.Empty;

		public string Fqdn
		{
			get
			{
				return this.fqdn;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
		}

		public AdmLyncPoolInfo(AdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			if (searchResult.Properties.Contains("dnsHostName"))
			{
				this.fqdn = (string)searchResult.Properties["dnsHostName"].Value;
			}
			if (searchResult.Properties.Contains("msRTCSIP-PoolDisplayName"))
			{
				this.displayName = (string)searchResult.Properties["msRTCSIP-PoolDisplayName"].Value;
				return;
			}
			// Without the display-name attribute, DisplayName falls back to the FQDN, which is
			// still empty if dnsHostName was missing too.
			this.displayName = this.fqdn;
		}
	}
}

using Daldalio.Adaxes.Interop.Adsi;
using System.Net;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents a factory for obtaining ADSI objects from ADSI LDAP provider.
	/// (The factory is aware of AD connectors description in Backend package).
	/// </summary>
	internal interface ILdapProviderAdsiObjectFactory
	{
		/// <summary>
		/// Binds ADSI object using the specified credentials.
		/// </summary>
		/// <param name="objectPath">Object ADS path.</param>
		/// <param name="credential">Credential (can be <code>null</code>).</param>
		/// <returns>The bound ADSI object.</returns>
		IADs BindToObject(AdsPath objectPath, NetworkCredential credential);

		/// <summary>
		/// Frees COM object resources.
		/// </summary>
		void ReleaseObject(object adsObject);
	}
}

/*
 * Represents a client-app configuration object in two forms, plain and pipelined. Both forms pass
 * themselves to AdmcSettingsHelper for JSON conversion, so they serialise in the same way. The
 * plain object supplies its pipelined counterpart through CreatePipelinedObject.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
	[DirectoryObjectType("adm-AdmcClientApp")]
	public class AdmAdmcConfiguration : AdmClientApp, IAdmConfigObjectJson
	{
		public AdmAdmcConfiguration() { }

		public AdmAdmcConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry) { }

		#region IAdmConfigObjectJson implementation
		public string ToJson(string paramsJsonArg) =>
			AdmcSettingsHelper.ToJson(this, paramsJsonArg);

		/// <summary>
		/// Only the data JSON is passed on; paramsJsonArg is not used when reading.
		/// </summary>
		public void FromJson(string paramsJsonArg, string dataJsonArg) =>
			AdmcSettingsHelper.FromJson(this, dataJsonArg);
		#endregion

		/// <summary>
		/// The pipelined wrapper is built from this instance, so both forms describe the same
		/// object.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject() =>
			new AdmAdmcConfigurationPipelined(this);
	}

	public class AdmAdmcConfigurationPipelined : AdmClientAppPipelined, IAdmConfigObjectJson
	{
		public AdmAdmcConfigurationPipelined(AdmAdmcConfiguration nonPipelinedObject)
			: base(nonPipelinedObject) { }

		#region IAdmConfigObjectJson implementation
		public string ToJson(string paramsJsonArg) =>
				AdmcSettingsHelper.ToJson(this, paramsJsonArg);

		public void FromJson(string paramsJsonArg, string dataJsonArg) =>
			AdmcSettingsHelper.FromJson(this, dataJsonArg);
		#endregion
	}
}

/*
 * Binds the adm-ClientApp directory class to a container type whose pipelined form is an
 * AdmClientAppPipelined built from the same instance.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Management
{
	[DirectoryObjectType("adm-ClientApp")]
	public class AdmClientApp : AdmContainer
	{
		public AdmClientApp() { }

		public AdmClientApp(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry) { }

		protected override AdmObjectPipelined CreatePipelinedObject() =>
			new AdmClientAppPipelined(this);
	}
}

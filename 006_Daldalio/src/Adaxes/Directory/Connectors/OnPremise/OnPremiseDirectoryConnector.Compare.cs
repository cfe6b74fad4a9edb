using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	internal partial class OnPremiseDirectoryConnector
	{
		/// <summary>
		/// Sends one LDAP compare request for the value: the server answers CompareTrue or
		/// CompareFalse. The value is put into the assertion as ModifyObject writes values
		/// (through the attribute's schema syntax), and the request goes through the same error
		/// handler, so a moved object is looked up again by its recovered DN.
		/// </summary>
		public override bool ComparePropertyValue(AdsPath objectPath, string propertyName, object value, DirectoryConnectorOperationContext context)
		{
			var assertion = new DirectoryAttribute();
			InitDirectoryAttribute(objectPath.Server, assertion, propertyName, new List<object> { value });

			var compareRequest = new CompareRequest(GetDistinguishedName(objectPath), assertion);
			DirectoryResponse response = this.SendDirectoryRequest(
				objectPath.Server,
				compareRequest,
				context,
				ReferralChasingOptions.All);

			return response.ResultCode == ResultCode.CompareTrue;
		}
	}
}

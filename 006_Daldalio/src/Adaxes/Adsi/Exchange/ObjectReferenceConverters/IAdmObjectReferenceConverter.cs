
/*
 * Declares converters between Adm object references and API-specific object IDs, and a factory
 * that creates one for objects or for principals from a target-object operation. Adding IDs and
 * converting them all return nothing, so references from API IDs are read back only through
 * TryGetObjectReference.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters
{
	internal enum ConversionType
	{
		General,
		ForCalendarPermissions,
		ForMailDelegation,
		ForOrganizationalUnit
	}

	internal interface IAdmObjectReferenceConverter
	{
		void AddApiSpecificObjectId(string objectId);
		void ConvertAllToObjectReferences();
		bool TryGetObjectReference(string objectId, out AdmObjectReference objectReference);

		/// <summary>
		/// Type defaults to General, so callers needing the calendar, delegation or
		/// organizational-unit form must pass it explicitly.
		/// </summary>
		string ConvertToApiSpecificObjectId(AdmObjectReference objectReference, ConversionType type = ConversionType.General);

		AdmObjectReference ConvertForwardingSmtpAddressToObjectReference(string emailAddress);

		// outputs an identifier that can be passed through a forwarding address proxy
		string ConvertObjectReferenceToForwardingAddressApiSpecificId(AdmObjectReference objectReference, out bool isExternalAddress);
	}

	internal interface IAdmObjectReferenceConverterFactory
	{
		IAdmObjectReferenceConverter CreateObjectReferenceProvider(Operations.TargetObjectExchangeOperation operation);
		IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(Operations.TargetObjectExchangeOperation operation);
	}
}

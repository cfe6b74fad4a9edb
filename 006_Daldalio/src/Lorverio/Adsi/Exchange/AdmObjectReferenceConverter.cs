using System;
using System.Net;
using Daldalio.Lorverio.Adsi.Exchange.Configuration;

namespace Daldalio.Lorverio.Adsi.Exchange
{
	/// <summary>
	/// Defines a provider which handles specifics of identifying objects
	/// and principals in Exchange powershell API methods.
	/// </summary>
	internal interface IAdmObjectReferenceConverter
	{
		/// <summary>
		/// Adds an API-specific identifier of the form domain\name, which is not an identifier of any
		/// of object classes defined by the schema. In this case, the ID's domain part can belong
		/// to any domain or indeed not represent a domain at all.
		/// </summary>
		void AddApiSpecificObjectId(string objectId);

		/// <summary>
		/// Converts all IDs passed so far to Lorverio object references.
		/// </summary>
		void ConvertAllToObjectReferences();

		/// <summary>
		/// Gets an Lorverio object reference identified by the given Id.
		/// </summary>
		/// <exception cref="InvalidOperationException">'ConvertAllToObjectReferences' hasn't been called.</exception>
		bool TryGetObjectReference(string objectId, out AdmObjectReference objectReference);

		/// <summary>
		/// Converts the given object reference into an Exchange API-specific identifier.
		/// </summary>
		string ConvertToApiSpecificObjectId(AdmObjectReference objectReference);
	}

	/// <summary>
	/// Creates converters for a given organization and credential; objects and principals get
	/// separate converters.
	/// </summary>
	internal interface IAdmObjectReferenceConverterFactory
	{
		/// <summary>
		/// Returns a converter for identifying objects in API calls run with this credential.
		/// </summary>
		IAdmObjectReferenceConverter CreateObjectReferenceProvider(ExchangeOrganization organization, NetworkCredential credential);
		/// <summary>
		/// Returns a converter for identifying principals in API calls run with this credential.
		/// </summary>
		IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(ExchangeOrganization organization, NetworkCredential credential);
	}
}

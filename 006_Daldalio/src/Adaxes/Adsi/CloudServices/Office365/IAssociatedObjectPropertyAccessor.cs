using Daldalio.Adaxes.Adsi;
using System;
using System.Collections;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Provides a strong typed access to associated object properties
	/// (that might be presented with different object types
	/// or a <see cref="PSObject"/> wrapper).
	/// </summary>
	internal interface IAssociatedObjectPropertyAccessor
	{
		AdsPath AdsPath { get; }

		/// <summary>
		/// Null means the object has no associated cloud object id. SaveO365ObjectId accepts null
		/// as well.
		/// </summary>
		Guid? GetO365ObjectId();

		IList GetProxyAddresses();

		string GetMail();

		string GetUserPrincipalName();

		string GetSamAccountName();

		string GetDisplayName();

		string GetName();

		void SaveO365ObjectId(Guid? newValue);

		IAdmObject GetAdmObject();
	}
}

/*
 * Declares what the Office 365 code reads from an associated object: its path, addresses and
 * names, its stored object ID and its directory object. It also declares a save for that ID, and
 * subclasses supply every member.
 */
using System;
using System.Collections;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal abstract class AssociatedObjectPropertyAccessor : IAssociatedObjectPropertyAccessor
	{
		public abstract AdsPath AdsPath { get; }

		public abstract Guid? GetO365ObjectId();

		public abstract IList GetProxyAddresses();

		public abstract string GetMail();

		public abstract string GetUserPrincipalName();

		public abstract string GetSamAccountName();

		public abstract string GetDisplayName();

		public abstract string GetName();

		public abstract void SaveO365ObjectId(Guid? newValue);

		public abstract IAdmObject GetAdmObject();
	}
}

/*
 * Adapts a directory object to the accessor contract used by the Office 365 code. Each getter
 * reads one attribute of the wrapped object and returns null when it is unset. SaveO365ObjectId
 * writes the ID back and commits it at once, and GetAdmObject returns the wrapped object as given.
 */
using System;
using System.Collections;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class AdmObjectPropertyAccessor : AssociatedObjectPropertyAccessor
	{
		public AdmObjectPropertyAccessor(IAdmObject targetObject)
		{
			this.targetObject = targetObject;
		}

		public override AdsPath AdsPath
		{
			get { return targetObject.ObjectInfo.Path; }
		}

		public override Guid? GetO365ObjectId()
		{
			// The Guid constructor accepts only 16 bytes. ToByteArray in SaveO365ObjectId writes
			// that same layout, so a value that was saved reads back unchanged.
			byte[] guidBytes = AdsiHelper.GetAttributeValue<byte[]>(targetObject, "adm-O365ObjectId", null);
			if (guidBytes == null)
				return null;
			return new Guid(guidBytes);
		}
		public override void SaveO365ObjectId(Guid? newValue)
		{
			const string objectIdAttribute = "adm-O365ObjectId";
			// A null value clears the attribute. IADs.Put only stages the change, and the
			// SetInfoEx call below names just this attribute.
			if (newValue.HasValue)
			{
				((IADs)targetObject).Put(objectIdAttribute, newValue.Value.ToByteArray());
			}
			else
			{
				((IADs)targetObject).Put(objectIdAttribute, null);
			}
			((IAdmTop)targetObject).SetInfoEx(new object[] { objectIdAttribute });
		}

		public override IList GetProxyAddresses()
		{
			return AdsiHelper.GetAttributeValues<string>(targetObject, "proxyAddresses");
		}
		public override string GetMail()
		{
			return AdsiHelper.GetAttributeValue<string>(targetObject, "mail", null);
		}
		public override string GetUserPrincipalName()
		{
			return AdsiHelper.GetAttributeValue<string>(targetObject, "userPrincipalName", null);
		}
		public override string GetSamAccountName()
		{
			return AdsiHelper.GetAttributeValue<string>(targetObject, "sAMAccountName", null);
		}
		public override string GetDisplayName()
		{
			return AdsiHelper.GetAttributeValue<string>(targetObject, "displayName", null);
		}
		public override string GetName()
		{
			return targetObject.ObjectInfo.DN.Leaf.Value;
		}

		public override IAdmObject GetAdmObject()
		{
			return targetObject;
		}

		private IAdmObject targetObject;
	}
}

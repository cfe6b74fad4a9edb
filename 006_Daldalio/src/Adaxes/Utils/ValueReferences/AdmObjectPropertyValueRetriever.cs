/*
 * Reads an object's property values through ADSI GetEx and, when the property or the object itself
 * is not found, derives a few values from the object's DN and GUID instead.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	internal class AdmObjectPropertyValueRetriever : PropertyValueRetriever
	{
		private const int propertyNotFoundError = -2147463155;

		private readonly IAdmObject targetObject;

		public AdmObjectPropertyValueRetriever(IAdmObject targetObject)
		{
			if (targetObject is null)
			{
				throw new ArgumentNullException(nameof(targetObject));
			}
			this.targetObject = targetObject;
		}

		public override object?[]? GetPropertyValues(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

			try
			{
				return (object?[]?)((IADs)targetObject).GetEx(propertyName);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// Any other COM error is rethrown; only these two fall through to the fallbacks
				// below.
				if (e.ErrorCode != propertyNotFoundError
					&& e.ErrorCode != ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT))
				{
					throw;
				}
			}

			DN dn = targetObject.ObjectInfo.DN;
			if (string.Compare(propertyName, "distinguishedName", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return [ dn.ToString()];
			}
			if (string.Compare(propertyName, "objectGuid", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return [ targetObject.ObjectInfo.ObjectGuid.ToByteArray()];
			}

			bool hasNameRdnType = StringComparer.OrdinalIgnoreCase.Equals(propertyName, "name");
			// "name" matches the first RDN part whatever its type; any other name matches a part
			// of the same type, so "ou" on a leaf OU=Sales gives ["Sales"]. With no match the
			// method returns null.
			foreach (RdnPart part in dn.Leaf.Parts)
			{
				if (hasNameRdnType
					|| StringComparer.OrdinalIgnoreCase.Equals(propertyName, part.Type))
				{
					return [ part.Value];
				}
			}

			return null;
		}
	}
}

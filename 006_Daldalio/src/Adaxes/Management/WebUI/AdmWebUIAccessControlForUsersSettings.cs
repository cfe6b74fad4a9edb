/*
 * Before deserialized references are handed on for resolving, each one that carries only an
 * unknown id is rewritten as a SID-based reference. A string that parses as a SID is used
 * directly; otherwise it is looked up as an account name. If the lookup throws, the entry is left
 * unchanged, and the base class then adds the whole array to the context.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using System.Security.Principal;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>
	/// Represents access control settings whose unknown object references are resolved
	/// to security identifiers.
	/// </summary>
	[XmlRoot("accessControlSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIAccessControlForUsersSettings : AdmWebUIAccessControlSettings
	{
		internal override void AddObjectReferencesToResolving(AdmObjectReference[] objRefs, IAfterDeserializationContext context)
		{
			for (int i = 0; i < objRefs.Length; i++)
			{
				AdmObjectReference objRef = objRefs[i];
				if (objRef != null && !string.IsNullOrEmpty(objRef.UnknownObjectId))
				{
					Sid sid;
					if (Sid.TryParse(objRef.UnknownObjectId, out sid))
					{
						// Replacing the array element in place means the allowed or denied field
						// passed in by AfterDeserialization holds the SID reference from now on.
						objRefs[i] = AdmObjectReference.CreateFromSid(sid);
						continue;
					}

					try
					{
						sid = Adaxes.AccessControl.BaseAccountNameResolver.Instance.LookupAccountSid(objRef.UnknownObjectId);
						objRefs[i] = AdmObjectReference.CreateFromSid(sid);
					}
					catch (IdentityNotMappedException)
					{
					}
					catch (Exception)
					{
					}
				}
			}

			base.AddObjectReferencesToResolving(objRefs, context);
		}
    }
}

/*
 * Normalizes object references while they are being resolved after deserialization. Each reference
 * that carries an unknown identifier is replaced in the same array by a SID-based reference: first
 * by parsing the identifier as a SID string, otherwise by looking it up as an account name. Null
 * entries, entries without an unknown identifier, and entries that neither parse nor resolve are
 * left as they were. The array then goes to the base implementation.
 */
using System;
using System.Security.Principal;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Management.WebInterface.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [System.Xml.Serialization.XmlRoot("accessControlSettings", Namespace = "http://daldalio.com/adaxes")]
    public class AccessControlForUsersSettings : AccessControlSettings
    {
        internal override void AddObjectReferencesToResolving(AdmObjectReference[] objRefs, IAfterDeserializationContext context)
        {
            for (int count = 0; count < objRefs.Length; count++)
            {
                var objRef = objRefs[count];

                if (objRef == null || string.IsNullOrEmpty(objRef.UnknownObjectId))
                {
                    continue;
                }

                if (Sid.TryParse(objRef.UnknownObjectId, out var sid))
                {
                    objRefs[count] = AdmObjectReference.CreateFromSid(sid);
                    continue;
                }

                // Both catch blocks swallow lookup failures, so one unresolvable name does not
                // stop the loop over the remaining references.
                try
                {
                    sid = BaseAccountNameResolver.Instance.LookupAccountSid(objRef.UnknownObjectId);
                    objRefs[count] = AdmObjectReference.CreateFromSid(sid);
                }
                catch (IdentityNotMappedException)
                {
                }
                catch (Exception)
                {
                }
            }

            base.AddObjectReferencesToResolving(objRefs, context);
        }
    }
}

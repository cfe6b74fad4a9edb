/*
 * Adapts a security role assignment configuration object. It exposes its activity scope items as a
 * lazily built collection, the trustee SID in binary form through the "adm-TrusteeSid" property,
 * and the trustee domain with a fallback to a domain SID.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Runtime.InteropServices;
using IAdmRoleAssignment = Daldalio.Adaxes.Interop.Adsi.AccessControl.IAdmRoleAssignment;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.SecurityRoles;

[ServiceRegistration(typeof(ISecurityRoleAssignment))]
public class SecurityRoleAssignment : AdaxesConfigurationObject<IAdmRoleAssignment>, ISecurityRoleAssignment
{
    /// <summary>
    /// Built on first read of ActivityScopeItems and reused afterwards.
    /// </summary>
    private IDirectoryObjectCollection activityScopeItems;

    public SecurityRoleAssignment(IAdmTop adaptee, AdmTopAdapterContext context)
        : base(adaptee, context)
    {
    }

    public IDirectoryObjectCollection ActivityScopeItems
    {
        get
        {
            if (activityScopeItems == null)
            {
                activityScopeItems = new DirectoryObjectCollection(Adaptee.ActivityScopeItems, Context);
            }
            return activityScopeItems;
        }
    }

    public Sid TrusteeSid
    {
        get
        {
            // The stored binary is parsed as a SID starting at offset 0.
            byte[] binary = GetPropertyValueCore<byte[]>("adm-TrusteeSid", false);
            return new Sid(binary, 0);
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The SID is serialized into a buffer of exactly BinaryLength bytes and queued as a
            // property modification, rather than written to the adaptee directly.
            byte[] propertyValue = new byte[value.BinaryLength];
            value.GetBinaryForm(propertyValue, 0);
            var propertyModification = new DirectoryPropertyModificationDto(
                "adm-TrusteeSid", propertyValue
            );
            PutModification(propertyModification);
        }
    }

    public string TrusteeDomain
    {
        get
        {
            try
            {
                return Adaptee.TrusteeDomain;
            }
            catch (COMException ex)
            {
                // A missing property means no domain is set. Any other COM error falls back to the
                // "adm-TrusteeDomainSid" binary and returns its SID string form, or null if that
                // is absent too.
                if (ex.HResult == AdsiError.E_ADS_PROPERTY_NOT_FOUND)
                {
                    return null;
                }

                var sidBinary = GetPropertyValueCore<byte[]>("adm-TrusteeDomainSid", false);
                if (sidBinary == null)
                {
                    return null;
                }
                return new Sid(sidBinary, 0)
                    .ToString();
            }
        }
        set
        {
            // Unlike TrusteeSid, the domain is written straight to the adaptee.
            Adaptee.TrusteeDomain = value;
        }
    }
}

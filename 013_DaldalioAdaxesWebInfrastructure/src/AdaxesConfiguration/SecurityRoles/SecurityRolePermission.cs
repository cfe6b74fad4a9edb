/*
 * Adapts a security role permission entry to the web model. It converts between the ADS rights
 * bitmask and an array of SecurityRoleRight values, and casts the access type between the two
 * enums. It also exposes the object type and inherited object type strings as GUIDs, using
 * Guid.Empty when the adaptee throws a COM error.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IAdmRolePermissionEntry = Daldalio.Adaxes.Interop.Adsi.AccessControl.IAdmRolePermissionEntry;
using SecurityRoleRight = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles.SecurityRoleRight;
using SecurityRoleAccessType = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles.SecurityRoleAccessType;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.SecurityRoles;

[ServiceRegistration(typeof(ISecurityRolePermission))]
internal class SecurityRolePermission : AdaxesConfigurationObject<IAdmRolePermissionEntry>, ISecurityRolePermission
{
    public SecurityRolePermission(IAdmTop adaptee, AdmTopAdapterContext context)
        : base(adaptee, context)
    {
    }

    /// <summary>
    /// The getter splits the mask into individual rights, and the setter combines them back. Bits
    /// with no matching SecurityRoleRight are dropped, so read-then-write can clear them. A mask of
    /// 0 reads as an empty array, which the setter rejects.
    /// </summary>
    public SecurityRoleRight[] Rights
    {
        get => ToAdsRight(Adaptee.AccessMask);
        set
        {
            // An empty array is rejected with ArgumentNullException just like null, so a
            // permission can never be set to zero rights through this property.
            if (value == null || value.Length == 0)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // The mask starts at 0 and each right is ORed in, so duplicates are harmless and
            // values unknown to FromAdsRight add nothing. Example: [Delete, ReadProperty] gives
            // ADS_RIGHT_DELETE | ADS_RIGHT_DS_READ_PROP.
            Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM accessMask = 0;
            for (int i = 0; i < value.Length; i++)
            {
                accessMask |= FromAdsRight(value[i]);
            }
            Adaptee.AccessMask = accessMask;
        }
    }

    public SecurityRoleAccessType AccessType
    {
        // Both directions are plain numeric casts, so they depend on the two enums sharing values,
        // and nothing is validated.
        get => (SecurityRoleAccessType)Adaptee.AccessType;
        set => Adaptee.AccessType = (Interop.Adsi.AccessControl.ADM_PERMISSION_TYPE_ENUM)value;
    }

    public Guid ObjectType
    {
        get
        {
            // Only COMException maps to Guid.Empty; a string that is not a valid GUID throws
            // FormatException to the caller.
            try
            {
                return new Guid(Adaptee.ObjectType);
            }
            catch (COMException)
            {
                return Guid.Empty;
            }
        }
        // Written in Guid's default hyphenated form, so Guid.Empty is stored as all zeros rather
        // than cleared.
        set => Adaptee.ObjectType = value.ToString();
    }

    /// <summary>
    /// Same reading and writing rules as ObjectType, applied to the inherited object type.
    /// </summary>
    public Guid InheritedObjectType
    {
        get
        {
            try
            {
                return new Guid(Adaptee.InheritedObjectType);
            }
            catch (COMException)
            {
                return Guid.Empty;
            }
        }
        set => Adaptee.InheritedObjectType = value.ToString();
    }

    /// <summary>
    /// Each flag is tested on its own, so the output lists rights in the order of these checks, not
    /// in bit order, and a mask with several bits set yields several entries.
    /// </summary>
    private static SecurityRoleRight[] ToAdsRight(Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM adsRights)
    {
        var rights = new List<SecurityRoleRight>();
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE) != 0)
        {
            rights.Add(SecurityRoleRight.Delete);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL) != 0)
        {
            rights.Add(SecurityRoleRight.ReadControl);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC) != 0)
        {
            rights.Add(SecurityRoleRight.WriteDacl);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER) != 0)
        {
            rights.Add(SecurityRoleRight.WriteOwner);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY) != 0)
        {
            rights.Add(SecurityRoleRight.WriteSacl);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_READ) != 0)
        {
            rights.Add(SecurityRoleRight.ReadAll);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_WRITE) != 0)
        {
            rights.Add(SecurityRoleRight.WriteAll);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD) != 0)
        {
            rights.Add(SecurityRoleRight.CreateChild);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD) != 0)
        {
            rights.Add(SecurityRoleRight.DeleteChild);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST) != 0)
        {
            rights.Add(SecurityRoleRight.ListChildren);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP) != 0)
        {
            rights.Add(SecurityRoleRight.ReadProperty);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP) != 0)
        {
            rights.Add(SecurityRoleRight.WriteProperty);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE) != 0)
        {
            rights.Add(SecurityRoleRight.DeleteTree);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT) != 0)
        {
            rights.Add(SecurityRoleRight.ListObject);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS) != 0)
        {
            rights.Add(SecurityRoleRight.ExtendedRight);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE_TO) != 0)
        {
            rights.Add(SecurityRoleRight.MoveTo);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE) != 0)
        {
            rights.Add(SecurityRoleRight.Move);
        }
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_RESTORE_TO) != 0)
        {
            rights.Add(SecurityRoleRight.RestoreTo);
        }
        // FullControl is added whenever the GENERIC_ALL bits overlap the mask, alongside any
        // rights already found above.
        if ((adsRights & Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_ALL) != 0)
        {
            rights.Add(SecurityRoleRight.FullControl);
        }

        return rights.ToArray();
    }

    /// <summary>
    /// The exact inverse of the pairs in ToAdsRight; a value not listed maps to 0, so the Rights
    /// setter ignores it instead of failing.
    /// </summary>
    private static Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM FromAdsRight(SecurityRoleRight right)
    {
        switch (right)
        {
            case SecurityRoleRight.Delete:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE;
            case SecurityRoleRight.ReadControl:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL;
            case SecurityRoleRight.WriteDacl:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC;
            case SecurityRoleRight.WriteOwner:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_OWNER;
            case SecurityRoleRight.WriteSacl:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY;
            case SecurityRoleRight.ReadAll:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_READ;
            case SecurityRoleRight.WriteAll:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_WRITE;
            case SecurityRoleRight.CreateChild:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD;
            case SecurityRoleRight.DeleteChild:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD;
            case SecurityRoleRight.ListChildren:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_ACTRL_DS_LIST;
            case SecurityRoleRight.ReadProperty:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP;
            case SecurityRoleRight.WriteProperty:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;
            case SecurityRoleRight.DeleteTree:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE;
            case SecurityRoleRight.ListObject:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT;
            case SecurityRoleRight.ExtendedRight:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS;
            case SecurityRoleRight.MoveTo:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE_TO;
            case SecurityRoleRight.Move:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_MOVE;
            case SecurityRoleRight.RestoreTo:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_RESTORE_TO;
            case SecurityRoleRight.FullControl:
                return Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_ALL;
            default:
                return 0;
        }
    }
}

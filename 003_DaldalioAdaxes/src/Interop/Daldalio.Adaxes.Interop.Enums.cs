using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Interop
{
  #region SAM constants

  /*++
  *************************************************************************
  *                                                                       *
  * Object Type Definitions                                               *
  *                                                                       *
  *************************************************************************

   These are specified to SamCreateXxxObject() services to indicate the
   type of object to be created.


   SAM_GROUP_OBJECT:  Identifies global groups.

   SAM_NON_SECURITY_GROUP_OBJECT:  Identifies global distribution groups.
       Non-security groups do not have a SID and may not appear in ACLs.

   SAM_ALIAS_OBJECT:  Identifies local groups.

   SAM_NON_SECURITY_ALIAS_OBJECT:  Identifies local distribution groups.
       Non-security groups do not have a SID and may not appear in ACLs.


   SAM_USER_OBJECT:  Identifies normal user accounts.

   SAM_MACHINE_ACCOUNT:  Identifies computer accounts for machines that are
       domain members.  Users may not be created as MACHINE accounts.   This
       type of account currently has no special features.  In the future,
       however, account lockout may not be applied to machine accounts.

   SAM_TRUST_ACCOUNT:  Identifies trust accounts.  These accounts are used
       on domain controllers to represent other domains that trust the
       domain on the domain controller.  Users may not be created as TRUST
       accounts.  This type of account maintains the password for the
       account in clear (readable) format.


   SAM_APP_BASIC_GROUP:  Identifies a simple application group account.
       When created on a netlogon server, such groups are given RIDs and
       are treated by netlogon like any other group account.  When created
       on a non-netlogon server or as a local account, these groups may be
       used on that server to group related accounts together.

   SAM_APP_QUERY_GROUP:  Identifies a simple LDAP-type query group.  This
       group type is not yet supported.

    SAM_ACCOUNT_TYPE_MAX identifies the value that is large enough to
       encompass all account types (it is not itself an account type).


  --*/

  public static class SAM_OBJECTS
  {
    /// <summary>Identifies the Domain object.</summary>
    public const int SAM_DOMAIN_OBJECT = 0x00000000;

    /// <summary>Identifies a global group.</summary>
    public const int SAM_GROUP_OBJECT = 0x10000000;

    /// <summary>Identifies a global distribution group.</summary>
    public const int SAM_NON_SECURITY_GROUP_OBJECT = 0x10000001;

    /// <summary>Identifies a local group.</summary>
    public const int SAM_ALIAS_OBJECT = 0x20000000;

    /// <summary>Identifies a local distribution group.</summary>
    public const int SAM_NON_SECURITY_ALIAS_OBJECT = 0x20000001;

    ///<summary>Identifies a user object.</summary>
    public const int SAM_USER_OBJECT = 0x30000000;

    /// <summary>Identifies a normal user account.</summary>
    public const int SAM_NORMAL_USER_ACCOUNT = unchecked((int)SAM_USER_OBJECT);

    /// <summary>Identifies a computer account for a machine that is a domain member.</summary>
    public const int SAM_MACHINE_ACCOUNT = 0x30000001;

    /// <summary>Identifies a trust account.</summary>
    public const int SAM_TRUST_ACCOUNT = 0x30000002;

    /// <summary>Identifies a basic application group account.</summary>
    public const int SAM_APP_BASIC_GROUP = unchecked((int)0x40000000);

    /// <summary>Identifies a simple LDAP-type query group. This group type is not yet supported.</summary>
    public const int SAM_APP_QUERY_GROUP = 0x40000001;

    /// <summary>Identifies the highest values that is large enough to encompass all account types.</summary>
    public const int SAM_ACCOUNT_TYPE_MAX = 0x7fffffff;
  }
  #endregion
}

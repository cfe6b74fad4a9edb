using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
  /// <summary>
  ///   Contains common SAM share info structures.
  /// </summary>
  /// <remarks>
  ///   For details see topic "SHARE_INFO_502_I Structure" in MSDN.
  /// </remarks>
  public struct SHARE_INFO_502
  {
    /// <summary>
    /// The LPWStr fields and the int sizes follow the native level-502 layout in this order;
    /// reordering fields or changing a type shifts every later offset.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string shi502_netname;
    public int shi502_type;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string shi502_remark;
    public int shi502_permissions;
    public int shi502_max_uses;
    public int shi502_current_uses;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string shi502_path;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string shi502_passwd;
    public int shi502_reserved;
    /// <summary>
    /// A raw pointer left unmarshaled; the byte form is kept apart in
    /// SHARE_INFO_WITH_SECURITY_DESCRIPTOR.
    /// </summary>
    public IntPtr shi502_security_descriptor;
  }

  public struct SHARE_INFO_WITH_SECURITY_DESCRIPTOR
  {
    public SHARE_INFO_502 shareInfo;
    /// <summary>
    /// Managed copy of the descriptor that travels with the share info and does not depend on the
    /// native pointer.
    /// </summary>
    public byte[] securityDescriptorBinaryForm;
  }

  #region Win32 API Enums

  /// <summary>
  /// Contains the available information levels of the user information structures.
  /// </summary>
  public enum SetInfoLevel
  {
    /// USER_INFO_0 structure
    AccountName = 0,
    /// USER_INFO_1 structure
    AccountDetailedInfo1 = 1,
    /// USER_INFO_2 structure
    AccountDetailedInfo2 = 2,
    /// USER_INFO_3 structure
    AccountDetailedInfo3 = 3,
    /// USER_INFO_4 structure
    AccountDetailedInfo4 = 4,
    /// USER_INFO_21 structure
    OnewayEncryptedPassword = 21,
    /// USER_INFO_22 structure
    AccountDetailedInfo22 = 22,
    /// USER_INFO_1003 structure
    UserPassword = 1003,
    /// USER_INFO_1005 structure
    PrivilegeLevel = 1005,
    /// USER_INFO_1006 structure
    HomeDirectory = 1006,
    /// USER_INFO_1007 structure
    Comment1007 = 1007,
    /// USER_INFO_1008 structure
    AccountAttributes = 1008,
    /// USER_INFO_1009 structure
    PathForScriptFile = 1009,
    /// USER_INFO_1010 structure
    OperatorPrivileges = 1010,
    /// USER_INFO_1011 structure
    FullName = 1011,
    /// USER_INFO_1012 structure
    Comment1012 = 1012,
    /// USER_INFO_1014 structure
    WorkstationsNames = 1014,
    /// USER_INFO_1017 structure
    AccountExpires = 1017,
    /// USER_INFO_1020 structure
    LogonTime = 1020,
    /// USER_INFO_1024 structure
    CountryRegionCode = 1024,
    /// USER_INFO_1051 structure
    GlobalGroupIdentifier = 1051,
    /// USER_INFO_1052 structure
    PathToNetworkProfile = 1052,
    /// USER_INFO_1053 structure
    HomeDirectoryDriveLetter = 1053
  }

  /// <summary>
  /// The low values are exclusive base types (0 to 3); TEMPORARY and SPECIAL are high bits OR-ed
  /// onto them, e.g. an administrative disk share is 0x80000000 | 0x0.
  /// </summary>
  public enum SHARE_TYPE_ENUM
  {
    STYPE_DISKTREE = 0x0,
    STYPE_PRINTQ = 0x01,
    STYPE_DEVICE = 0x02,
    STYPE_IPC = 0x03,
    STYPE_TEMPORARY = 0x40000000,
    /// <summary>
    /// Unchecked because 0x80000000 overflows a signed int, so this value is negative.
    /// </summary>
    STYPE_SPECIAL = unchecked((int)0x80000000)
  }

  #endregion

  #region Parameter structures
  /// <summary>
  /// Contains the home directory of a user. This structure corresponds to the USER_INFO_1006 structure.
  /// </summary>
  public struct USER_INFO_1006
  {
    /// <summary>
    /// The single LPWStr field matches the one pointer in the native structure for this level.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string usri1006_home_dir;
  }

  /// <summary>
  /// Contains user information about a password. This structure corresponds to the USER_INFO_1003 structure.
  /// </summary>
  public struct USER_INFO_1003
  {
    [MarshalAs(UnmanagedType.LPWStr)]
    public string usri1003_password;
  }
  #endregion
}

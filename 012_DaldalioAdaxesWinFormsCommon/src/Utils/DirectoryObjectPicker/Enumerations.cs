/*
 * Bit-flag enums that name directory search locations and directory object kinds; values combine
 * with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.WinForms.Common.Utils.DirectoryObjectPicker;

[Flags]
public enum Locations
{
    None = 0,
    LocalComputer = 0x0001,
    JoinedDomain = 0x0002,
    EnterpriseDomain = 0x0004,
    GlobalCatalog = 0x0008,
    ExternalDomain = 0x0010,
    Workgroup = 0x0020,
    UserEntered = 0x0040,
    /// <summary>
    /// 0x7F is the OR of all seven location bits; ObjectTypes.All at 0x3F likewise covers its six
    /// bits.
    /// </summary>
    All = 0x007F,
}

[Flags]
public enum ObjectTypes
{
    None = 0,
    Users = 0x00000001,
    Groups = 0x00000002,
    Computers = 0x00000004,
    Contacts = 0x00000008,
    BuiltInGroups = 0x00000010,
    WellKnownPrincipals = 0x00000020,
    All = 0x0000003F,
}

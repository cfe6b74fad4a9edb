/*
 * Flag set of object kinds to search, where the grouped members are unions of single-bit members.
 */
using System;

namespace Daldalio.Adaxes.Web.Search
{
    [Flags]
    public enum SearchObjectTypes
    {
        None = 0x00,
        Users = UsersDisabled | UsersEnabled,
        UsersDisabled = 0x1,
        UsersEnabled = 0x2,
        Groups = GroupsSecurity | GroupsDistribution,
        GroupsSecurity = 0x4,
        GroupsDistribution = 0x8,
        Contacts = 0x10,
        Computers = 0x20,
        /// <summary>
        /// Users (0x3) | Groups (0xC) | Contacts (0x10) | Computers (0x20) gives 0x3F.
        /// </summary>
        AllObjectTypes = Users | Groups | Contacts | Computers,
    }
}

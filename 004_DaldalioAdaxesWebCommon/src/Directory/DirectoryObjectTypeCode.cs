/*
 * Codes for directory object types, each with an explicit number from 0 to 10, so reordering
 * members leaves their values unchanged; General, 0, is the default.
 */
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Web.Common.Core;


namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryObjectTypeCode
    {
        General = 0, 
        Contact = 1, 
        User    = 2, 
        Group   = 3, 
        Computer = 4, 
        DomainDns = 5, 
        BusinessUnit = 6, 
        ResourceMailbox = 7,
        LinkedMailbox = 8,
        PublicFolderMailbox = 9,
        SystemMailbox = 10,
    }
}

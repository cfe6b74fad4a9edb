/*
 * Builds web DirectoryObject instances from either a search result or an object snapshot, using
 * the same creation parameters. It also maps an NTDS object class to a type code.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IDirectoryObjectFactory
    {
        DirectoryObject CreateObject(AdmSearchResult searchResult, CreateDirectoryObjectParameters createObjectParams);

        DirectoryObject CreateObject(IAdmObjectSnapshot objectSnapshot, CreateDirectoryObjectParameters createObjectParams);

        DirectoryObjectTypeCode GetObjectTypeCode(NtdsObjectClass objectClass);
    }
}

/*
 * Search session with an id, an idle interval and root objects; it answers whether a DN, or
 * parents beneath a DN, are unsuitable.
 */
using System;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
    public interface IDirectorySearchSession
    {
        Guid Id { get; }
        TimeSpan IdleInterval { get; }
        DirectoryObjectDto[] Roots { get; }
        string[] GetNotSuitableParentsUnder(DN objectDN);
        bool IsNotSuitableParent(DN objectDN);
    }
}

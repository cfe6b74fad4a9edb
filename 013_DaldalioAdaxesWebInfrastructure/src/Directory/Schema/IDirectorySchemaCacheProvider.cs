/*
 * Returns a DirectorySchemaCache for an Adaxes service id, given a usnChangedProvider callback.
 */
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
    public interface IDirectorySchemaCacheProvider
    {
        DirectorySchemaCache GetCache(Guid adaxesServiceId, Func<long> usnChangedProvider);
    }
}

/*
 * Maps a log database type to the provider object for that kind of external database, handed out
 * through one shared instance. Only the SQL Server type yields a provider, built with the given
 * credential. The local type throws NotSupportedException, and any other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging.MSSql;
using System.Net;

namespace Daldalio.Adaxes.Logging
{
    internal class ExternalDBProviderFactory: IExternalDBProviderFactory
    {
        static readonly ExternalDBProviderFactory instance = new ExternalDBProviderFactory();

        public static ExternalDBProviderFactory Instance
        {
            get { return instance; }
        }

        public IExternalDBProvider CreateProvider(ADM_LOGDATABASETYPE_ENUM dbType, NetworkCredential credential)
        {
            switch (dbType)
            {
                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL:
                    throw new NotSupportedException();
                case ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_MSSQL:
                    return new MSSqlServerProvider(credential);
                default:
                    throw new ArgumentOutOfRangeException("dbType");
            }
        }
    }
}

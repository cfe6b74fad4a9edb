/*
 * Service-provider contract the web application uses to pick an available Adaxes service, test
 * whether any is available and enumerate services. GetNearestServiceOptions is a flags enum, so
 * its options can be combined.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common
{
    [Flags]
    public enum GetNearestServiceOptions
    {
        None = 0,
        IgnoreAvailableCache = 1,
    }

    public interface IAdaxesServiceProvider : IAdaxesServiceProviderBase
    {
        IAdaxesService GetNearestAvailableService(GetNearestServiceOptions options = GetNearestServiceOptions.None);

        IAdaxesService GetNextAvailableService();

        bool HasAvailableService();

        void EnqueueCacheValidityCheck();

        IList<IAdaxesService> GetAllServices();
    }
}

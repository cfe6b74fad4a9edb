/*
 * Returns allowed report ids and allowed overview ids as HashSets, which give fast membership
 * checks by Guid.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmAllowedReportOpsWrapper
    {
        HashSet<Guid> GetAllowedReportIds();
        HashSet<Guid> GetAllowedOverviewIds();
    }
}

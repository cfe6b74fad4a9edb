/*
 * Returns the ids of allowed reports and allowed report overviews as hash sets for constant-time
 * lookup.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IAllowedReportOps
	{
		HashSet<Guid> GetAllowedReportIds();
		HashSet<Guid> GetAllowedOverviewIds();
	}
}

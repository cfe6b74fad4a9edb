/*
 * Reads the report IDs and overview IDs that the adaptee reports as allowed and turns them into
 * sets of GUIDs. Both methods follow the same path: trace entry, fetch the string IDs from the
 * adaptee, parse each one into a Guid, trace success and return the set. On any failure they trace
 * the error message and throw the exception produced by Context.AdsiConvert.NormalizeException.
 * The class is registered for dependency injection under IAllowedReportOps.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using System.Collections.Generic;
using IAdmAllowedReportOps = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmAllowedReportOps;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;

[ServiceRegistration(typeof(IAllowedReportOps))]
public class AllowedReportOps : BaseAdmTopAdapter<IAdmAllowedReportOps>, IAllowedReportOps
{
    public AllowedReportOps(IAdmTop adaptee, AdmTopAdapterContext context)
        : base(adaptee, context)
    {
    }

    /// <summary>
    /// Because the result is a HashSet, string IDs that parse to the same Guid are stored once, and
    /// an empty source gives an empty set rather than null.
    /// </summary>
    public HashSet<Guid> GetAllowedReportIds()
    {
        Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedReportIDs)}");
        // The Adaptee property is read once here, so both the call and the error path use the same
        // instance.
        IAdmAllowedReportOps adaptee = Adaptee;
        try
        {
            var stringIds = adaptee.GetAllowedReportIDs();
            var reportIds = new HashSet<Guid>();

            foreach (var item in stringIds)
            {
                // new Guid(string) throws on a malformed ID; the catch below logs that error and
                // normalizes it like any remote failure, so no partial set is returned.
                reportIds.Add(new Guid(item));
            }

            Context.Logger.Trace(LogStrings.EndMethodSuccess, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedReportIDs)}");
            return reportIds;
        }
        catch (Exception ex)
        {
            Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedReportIDs)}", ex.Message);
            // Every exception, including parse errors, leaves through NormalizeException.
            throw Context.AdsiConvert.NormalizeException(ex);
        }
    }

    /// <summary>
    /// Same steps as GetAllowedReportIds, but fed by GetAllowedOverviewIDs.
    /// </summary>
    public HashSet<Guid> GetAllowedOverviewIds()
    {
        Context.Logger.Trace(LogStrings.EnterMethodTemplate, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedOverviewIDs)}");
        IAdmAllowedReportOps adaptee = Adaptee;
        try
        {
            var stringIds = adaptee.GetAllowedOverviewIDs();
            var reportIds = new HashSet<Guid>();

            foreach (var item in stringIds)
            {
                reportIds.Add(new Guid(item));
            }

            Context.Logger.Trace(LogStrings.EndMethodSuccess, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedOverviewIDs)}");
            return reportIds;
        }
        catch (Exception ex)
        {
            Context.Logger.Trace(LogStrings.EndMethodErrorTemplate, $"{nameof(IAdmAllowedReportOps)}.{nameof(IAdmAllowedReportOps.GetAllowedOverviewIDs)}", ex.Message);
            throw Context.AdsiConvert.NormalizeException(ex);
        }
    }
}

/*
 * Holds email delivery settings for a report. They include an on/off switch, a custom subject and
 * body with a flag to use them, and HTML formatting. The report can be attached, zipped, linked or
 * embedded in the body.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("216CB931-790D-403C-AB00-03640BAF0AB6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportDeliveryEmail
    {
        bool Enabled { get; set; }

        bool UseCustomSubjectAndBody { get; set; }

        string CustomSubject { get; set; }

        string CustomBody { get; set; }

        bool FormatAsHtml { get; set; }

        bool AttachFile { get; set; }

        bool ZipAttachedFile { get; set; }

        bool IncludeFileLink { get; set; }

        bool EmbedIntoEmailBody { get; set; }
    }
}

/*
 * Holds document-wide appearance settings for report files: a header image that can be switched on
 * or off, its alignment, font name, title colour as an int, and footer text. DefaultHeaderImage is
 * read-only, next to the settable HeaderImage.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Document
{
    using System.Runtime.InteropServices;

    [Guid("FEEBF52A-B3A0-416F-93DB-37082E8C4916")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmReportDocumentGeneralSettings : IAdmTop, IADs
    {
        bool IsHeaderImageEnabled { get; set; }

        byte[] HeaderImage { get; set; }

        byte[] DefaultHeaderImage { get; }

        ADM_DOCUMENTIMAGEALIGNMENT_ENUM HeaderImageAlignment { get; set; }

        string FontName { get; set; }

        int TitleColor { get; set; }

        string FooterText { get; set; }
    }
}

/*
 * Line break sequence for export: none, CRLF, LF or CR.
 */
namespace Daldalio.Adaxes.Web.Core.Export
{
    public enum LineBreak
    {
        None,
        Crlf,
        Lf,
        Cr,
    }
}

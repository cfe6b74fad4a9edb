/*
 * Export file format; Unknown is 0, so an unset value names no format.
 */
namespace Daldalio.Adaxes.Web.Core.Export
{
    public enum DocumentType
    {
        Unknown,
        Pdf,
        Csv,
        Html,
        Xlsx,
        Rtf
    }
}

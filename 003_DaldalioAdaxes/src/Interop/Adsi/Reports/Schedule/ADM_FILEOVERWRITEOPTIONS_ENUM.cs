/*
 * Lists what to do when an output file already exists: skip saving, overwrite it, or save under an
 * incremented name.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Schedule
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum ADM_FILEOVERWRITEOPTIONS_ENUM
    {
        ADM_FILEOVERWRITEOPTIONS_DONTSAVE,
        ADM_FILEOVERWRITEOPTIONS_OVERWRITE,
        ADM_FILEOVERWRITEOPTIONS_INCREMENTFILENAME
    }
}

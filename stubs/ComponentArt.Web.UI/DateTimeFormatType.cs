// A stand-in for ComponentArt.Web.UI.DateTimeFormatType (ComponentArt's Web.UI suite, which no registry
// serves), written for this project: the format a Calendar picker shows its date in.
namespace ComponentArt.Web.UI
{
    public enum DateTimeFormatType
    {
        ShortDate,
        LongDate
    }
}

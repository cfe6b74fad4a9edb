// A stand-in for ComponentArt.Web.UI.CalendarPopUpType (ComponentArt's Web.UI suite, which no registry
// serves), written for this project: whether a calendar is drawn in place or shown as a pop-up by script.
namespace ComponentArt.Web.UI
{
    public enum CalendarPopUpType
    {
        None,
        Manual
    }
}

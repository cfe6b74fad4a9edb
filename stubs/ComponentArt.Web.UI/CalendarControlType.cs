// A stand-in for ComponentArt.Web.UI.CalendarControlType (ComponentArt's Web.UI suite, which no registry
// serves), written for this project: whether a Calendar draws as a month calendar or as a date field.
namespace ComponentArt.Web.UI
{
    public enum CalendarControlType
    {
        Calendar,
        Picker
    }
}

// A stand-in for ComponentArt.Web.UI.SlideType (ComponentArt's Web.UI suite, which no registry serves),
// written for this project: the animation kinds of expanding and swapping; this stand-in draws without
// animation whatever the value.
namespace ComponentArt.Web.UI
{
    public enum SlideType
    {
        None,
        Linear,
        ExponentialAccelerate,
        ExponentialDecelerate
    }
}

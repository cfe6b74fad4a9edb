/*
 * Message severity levels, with Error at zero and Information last.
 */
namespace Daldalio.Spml2Library.Utils
{
    public enum MessageType
    {
        Error,
        Warning,
        Information
    }
}

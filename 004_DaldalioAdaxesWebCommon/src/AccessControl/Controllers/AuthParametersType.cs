/*
 * Kinds of authentication parameters (session, Windows or ticket), numbered 0 to 2.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public enum AuthParametersType
    {
        Session = 0,
        Windows = 1,
        Ticket = 2,
    }
}

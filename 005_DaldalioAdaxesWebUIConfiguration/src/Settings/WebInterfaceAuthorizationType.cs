/*
 * Three web interface authorization modes; AllowAllUsers is 0, the default.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    enum WebInterfaceAuthorizationType
    {
        AllowAllUsers,
        AllowSpecificOnly,
        DenyScpecific
    }
}

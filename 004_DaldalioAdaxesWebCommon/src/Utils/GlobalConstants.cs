/*
 * Holds shared constants: ten application-relative paths, where ~ stands for the application root,
 * plus a service file name and a route value name.
 */
namespace Daldalio.Adaxes.Web.Common.Utils
{
    public static class GlobalConstants
    {
        /// <summary>
        /// Every path below starts with this folder, so moving the client folder means changing all
        /// ten values.
        /// </summary>
        public const string ClientAppPath = "~/ClientApp";
        public const string ClientAppVendorPath = "~/ClientApp/Vendor";
        public const string CoreVendorJSBundlePath = "~/ClientApp/Vendor/JS/Bundle";
        public const string SharedPath = "~/ClientApp/Shared";
        public const string AppPath = "~/ClientApp/App";
        public const string AppCssPath = "~/ClientApp/app.css";
        public const string AppLegacyCssPath = "~/ClientApp/app-ie.css";
        public const string ImgPath = "~/ClientApp/Shared/Img";
        public const string AppJSBundlePath = "~/ClientApp/App/JS/Bundle";
        public const string SharedJSBundlePath = "~/ClientApp/Shared/JS/Bundle";

        public const string PssEnrollmentInfoServiceName = "SelfServiceClientInfoProvider.ashx";

        public const string ConfigurationNameRouteValueName = "ConfigurationName";
    }
}

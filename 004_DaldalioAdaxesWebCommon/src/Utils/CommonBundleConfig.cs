/*
 * Registers three script bundles for the client app: third-party vendor scripts, the app scripts
 * together with the shared ones, and the shared scripts alone. Each bundle collects its files
 * under a virtual path, and a page requests a bundle by that path. Transforms are cleared on every
 * bundle, so the files are only joined, not minified.
 */
using System;
using System.Web.Optimization;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public static class CommonBundleConfig
    {
        /// <summary>
        /// bundles must not be null. Call this with the app's bundle table so that the three bundle
        /// paths exist before any page refers to them.
        /// </summary>
        public static void RegisterBundles(BundleCollection bundles)
        {
            if (bundles == null)
                throw new ArgumentNullException("bundles");

            // Vendor
            var vendorBundle = new ScriptBundle("~/ClientApp/Vendor/JS/Bundle")
                .Include("~/ClientApp/Vendor/class.js")
                .Include("~/ClientApp/Vendor/jquery.js")
                .Include("~/ClientApp/Vendor/jquery.ui.js")
                .Include("~/ClientApp/Vendor/angular.js")
                .Include("~/ClientApp/Vendor/angular-animate.js")
                .Include("~/ClientApp/Vendor/angular-cookies.js")
                .Include("~/ClientApp/Vendor/angular-aria.js")
                .Include("~/ClientApp/Vendor/angular-messages.js")
                .Include("~/ClientApp/Vendor/angular-sanitize.js")
                .Include("~/ClientApp/Vendor/angular-translate.js")
                .Include("~/ClientApp/Vendor/angular-translate-storage-local.js")
                .Include("~/ClientApp/Vendor/angular-translate-storage-cookie.js")
                .Include("~/ClientApp/Vendor/lodash.js")
                .Include("~/ClientApp/Vendor/restangular.js")
                .Include("~/ClientApp/Vendor/angular-ui-router.js")
                .Include("~/ClientApp/Vendor/hammer.js")
                .Include("~/ClientApp/Vendor/underscore.js")
                .Include("~/ClientApp/Vendor/jsrsasign-latest-all-min.js")
                .Include("~/ClientApp/Vendor/ui-grid.js")
                .Include("~/ClientApp/Vendor/b64.js")
                .Include("~/ClientApp/Vendor/long.js")
                .Include("~/ClientApp/Vendor/qrcode.js")
                .Include("~/ClientApp/Vendor/jquery.timeentry.js")
                .Include("~/ClientApp/Vendor/jquery.minicolors.js")
                .Include("~/ClientApp/Vendor/cropper.js")
                .Include("~/ClientApp/Vendor/canvas-to-blob.js")
                .Include("~/ClientApp/Vendor/tmhDynamicLocale.js")
                .Include("~/ClientApp/Vendor/jquery.fancytree.js")
                .Include("~/ClientApp/Vendor/jquery.fancytree.wide.js")
                .IncludeDirectory("~/ClientApp/Vendor/material/", "*.js", true);

            // Include order sets output order, which puts jQuery before jQuery UI and Angular
            // before its add-on modules; the material directory comes last and is searched
            // recursively. Clearing Transforms removes ScriptBundle's default minifier, so the
            // output is the listed files concatenated as they are.
            vendorBundle.Transforms.Clear();
            bundles.Add(vendorBundle);

            // App
            var appBundle = new ScriptBundle("~/ClientApp/App/JS/Bundle")
                .IncludeDirectory("~/ClientApp/Shared", "*.js", true)
                .IncludeDirectory("~/ClientApp/App", "*.js", true);

            // Shared is included before App, so the shared scripts appear first in this bundle.
            // Both directories are searched recursively for .js files.
            appBundle.Transforms.Clear();
            bundles.Add(appBundle);

            // The shared scripts are also bundled alone under their own path, apart from the app
            // bundle that already contains them.
            var sharedBundle = new ScriptBundle("~/ClientApp/Shared/JS/Bundle")
                .IncludeDirectory("~/ClientApp/Shared", "*.js", true);

            sharedBundle.Transforms.Clear();
            bundles.Add(sharedBundle);
        }
    }
}

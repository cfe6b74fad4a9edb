/*
 * Adds stylesheet links to a page header so that each requested file comes after the files it
 * depends on. AddCssReferences first adds the two Blueprint files. It then walks each requested
 * name depth-first through a fixed dependency table, skipping names already added. Finally it
 * appends IE conditional-comment blocks and a link to the custom CSS handler. Every link resolves
 * under ~/Css/ and passes through HtmlUtils.CreateVersionedUrl.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common
{
    internal static class CssReferencesBuilder
    {
        /// <summary>
        /// Maps a stylesheet to those that must be linked before it; names compare
        /// case-insensitively, and a name missing from the table has no dependencies. For example,
        /// SignIn.css needs Simple.Master.css, which in turn needs Common.css.
        /// </summary>
        private static readonly Dictionary<string, string[]> cssDependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            {"ApprovalsPage.css", new[] {"ManageDirectoryPages.css"}},
            {"BasketPage.css", new[] {"Skeleton.Master.css"}},
            {"ChangePasswordPage.css", new[] {"Simple.Master.css"}},
            {"ErrorPage.css", new[] {"Common.css"}},
            {"FavoritesPage.css", new[] {"Skeleton.Master.css"}},
            {"Home.css", new[] {"ManageDirectoryPages.css"}},
            {"ManageDirectoryPages.css", new[] {"Skeleton.Master.css"}},
            {"PssEnrollPage.css", new[] {"ManageDirectoryPages.css"}},
            {"ReportsPage.css", new[] {"Skeleton.Master.css"}},
            {"SearchPage.css", new[] {"Skeleton.Master.css"}},
            {"SelectObjectPage.css", new[] {"Common.css"}},
            {"SelfPasswordResetPage.css", new[] {"Simple.Master.css"}},
            {"SendMailPage.css", new[] {"Skeleton.Master.css"}},
            {"SettingsPage.css", new[] {"Skeleton.Master.css"}},
            {"SignIn.css", new[] {"Simple.Master.css"}},
            {"Simple.Master.css", new[] {"Common.css"}},
            {"Skeleton.Master.css", new[] {"Common.css"}},
        };

        /// <summary>
        /// This is linked last, after both IE blocks, so its rules come after every other
        /// stylesheet in the header.
        /// </summary>
        private const string customCssHandlerName = "CustomCss.ashx";
        
        public static void AddCssReferences(Page page, ICollection<string> requiredCssFiles)
        {
            HtmlLink blueprintScreenCssFile = CreateCssFileLink("BluePrint/screen.css");
            page.Header.Controls.Add(blueprintScreenCssFile);

            HtmlLink blueprintPrintCssFile = CreateCssFileLink("BluePrint/print.css");
            blueprintPrintCssFile.Attributes.Add("media", "print");
            page.Header.Controls.Add(blueprintPrintCssFile);

            // One set is shared across all requested files, so a file that several of them need,
            // such as Common.css, is linked only once.
            var processedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string requiredCssFile in requiredCssFiles)
            {
                AddCssFileWithImports(page, requiredCssFile, processedFiles);
            }

            //ie conditional comments
            page.Header.Controls.Add(new LiteralControl("<!--[if lt IE 8]>"));
            {
                // The literal markers around this link form a block that only Internet Explorer
                // below version 8 reads; other browsers see it as an HTML comment.
                HtmlLink ieCssFile = CreateCssFileLink("IE.css");
                ieCssFile.Attributes.Add("media", "screen, projection");
                page.Header.Controls.Add(ieCssFile);
                page.Header.Controls.Add(new LiteralControl("<![endif]-->"));

                page.Header.Controls.Add(new LiteralControl("<!--[if gte IE 8]>"));
                {
                    // Same pattern as above, but read by Internet Explorer 8 and later.
                    HtmlLink ie8CssFile = CreateCssFileLink("IE8.css");
                    ie8CssFile.Attributes.Add("media", "screen, projection");
                    page.Header.Controls.Add(ie8CssFile);
                    page.Header.Controls.Add(new LiteralControl("<![endif]-->"));

                    // This sits outside any conditional block, since the endif literal above has
                    // closed it, so every browser loads it.
                    page.Header.Controls.Add(CreateCssFileLink(customCssHandlerName));
                }
            }
        }

        private static void AddCssFileWithImports(Page page, string cssFileName, HashSet<string> processeedFiles)
        {
            // The name is marked before its dependencies are visited, so a repeated or cyclic name
            // returns at once instead of recursing again.
            if (processeedFiles.Contains(cssFileName))
            {
                return;
            }
            processeedFiles.Add(cssFileName);

            string[] deps;
            if (cssDependencies.TryGetValue(cssFileName, out deps))
            {
                foreach (var dep in deps)
                {
                    AddCssFileWithImports(page, dep, processeedFiles);
                }
            }

            // The link is added after the recursive calls, so dependencies land earlier in the
            // header. For example, requesting Home.css yields Common.css, Skeleton.Master.css,
            // ManageDirectoryPages.css, then Home.css.
            HtmlLink cssFile = CreateCssFileLink(cssFileName);
            page.Header.Controls.Add(cssFile);
        }

        private static HtmlLink CreateCssFileLink(string cssFileName)
        {
            HtmlLink cssFile = new HtmlLink();
            cssFile.Attributes.Add("rel", "stylesheet");
            cssFile.Attributes.Add("type", "text/css");
            // Combine resolves the name under ~/Css/, so BluePrint/screen.css becomes
            // ~/Css/BluePrint/screen.css before versioning.
            string cssUrl = System.Web.VirtualPathUtility.Combine("~/Css/", cssFileName);
            cssUrl = HtmlUtils.CreateVersionedUrl(cssUrl);
            cssFile.Href = cssUrl;
            return cssFile;
        }
    }
}

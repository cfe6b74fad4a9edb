/*
 * HTTP handler that serves a stylesheet built from the template ~/Css/CustomCss.css, replacing
 * each <name> placeholder with a value from the web interface configuration's custom CSS values.
 * The first request on an instance reads and resolves the template and keeps the text and an ETag
 * in instance fields. Those fields serve later requests whenever ASP.NET reuses the instance, as
 * IsReusable allows. The values are loaded once, lazily. For every key ending in .BackColor, a
 * matching .BorderColor key gets a darkened colour unless one is configured explicitly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Sends back a custom css file composed according to template and variable values. 
    /// </summary>
    /// <remarks>
    /// This class is used as http handler for url specified in web.config.
    /// </remarks>
    public class CustomCssHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        private const string templateUrl = "~/Css/CustomCss.css";

        // Regular expresion matching "<name>", where name is selector
        private static readonly Regex templateRegex = new Regex(@"<\s*(?<selector>[-.A-Za-z0-9_]+)\s*>");
        private const string backColorSuffix = ".BackColor";
        private const string borderColorSuffix = ".BorderColor";
        /// <summary>
        /// Factor applied to each RGB channel to derive a darker border colour; alpha is left as
        /// is.
        /// </summary>
        private const double borderConverterK = 0.75;
        private readonly object customValuesSyncRoot = new object();
        /// <summary>
        /// Built on first use by the CustomValues property and null until then.
        /// </summary>
        private Dictionary<string, string> customValues;
        /// <summary>
        /// Resolved stylesheet text, filled on the first request and then served unchanged; nothing
        /// here clears it, so template or configuration changes are not picked up by this instance.
        /// </summary>
        private string cache;
        /// <summary>
        /// Hash of cache, sent as the ETag and compared with the client's If-None-Match header.
        /// </summary>
        private string etag;

        public void ProcessRequest(HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            try
            {
                context.Response.ContentType = "text/css";
                // Expires is in minutes, so clients may keep the stylesheet for a day.
                context.Response.Expires = 1440;

                if (cache == null)
                {
                    // MapPath turns the virtual template path into a file path; a missing or
                    // unreadable template yields an empty stylesheet, and that empty text is
                    // cached too.
                    cache = ResolveTemplate(context.Server.MapPath(templateUrl));
                    //Use a GetHashCode as a cheap way of getting a reasonably unique id.
                    etag = cache.GetHashCode().ToString(CultureInfo.InvariantCulture);
                }

                context.Response.AddHeader("ETag", etag);
                string cacheControl = context.Request.Headers["Cache-Control"];
                string ifModifiedSince = context.Request.Headers["If-None-Match"];

                // The full body is sent when the client forbids cached copies, sends no ETag, or
                // sends a different one; only an exact match gets a 304 with no body.
                if ((cacheControl != null && cacheControl.Contains("no-cache")) ||
                    (ifModifiedSince == null) || (ifModifiedSince != etag))
                {
                    context.Response.StatusCode = 200;
                    context.Response.Write(cache);
                }
                else
                {
                    context.Response.StatusCode = 304;
                }
            }
            catch (FatalErrorException fatalError)
            {
                // Only FatalErrorException is handled; it is attached to the context and the
                // request moves to the error page.
                context.AddError(fatalError);
                context.Server.Transfer("~/Error.aspx");
            }
        }

        private Dictionary<string, string> CustomValues
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once values exist, and
                // the inner test stops a thread that waited on the lock from building them a
                // second time.
                if (customValues == null)
                {
                    lock (customValuesSyncRoot)
                    {
                        if (customValues == null)
                        {
                            customValues = CreateCustomValues();
                        }

                        System.Threading.Thread.MemoryBarrier();
                    }
                }

                return customValues;
            }
        }

        private string ResolveTemplate(string path)
        {
            string ret;
            StreamReader templateFileReader;

            try
            {
                templateFileReader = new StreamReader(path);
                ret = templateFileReader.ReadToEnd();
                templateFileReader.Close();
            }
            catch (Exception)
            {
                // If we can't find our template file then we can't have any CSS customizations.
                return string.Empty;
            }

            // Replace regular expression match sequentially.
            // Each time current match is updated with a value from customValues table by key = matched selector name!!!

            ret = templateRegex.Replace(ret, TemplateEvalutor);
            return ret;
        }

        /// <summary>
        /// Regex.Replace calls this for each placeholder. The selector group excludes the spaces
        /// the pattern allows, so &lt; Menu.BackColor &gt; looks up Menu.BackColor. A name with no
        /// configured value returns null, which Regex.Replace inserts as nothing, so the
        /// placeholder disappears.
        /// </summary>
        private string TemplateEvalutor(Match match)
        {
            // Make a replace according to a table content
            string res;
            CustomValues.TryGetValue(match.Groups["selector"].Value, out res);
            return res;
        }

        private static Dictionary<string, string> CreateCustomValues()
        {
            // Ordinal keys make placeholder names case-sensitive.
            var ret = new Dictionary<string, string>(StringComparer.Ordinal);
            // Derived borders are held apart so that explicit settings win no matter where they
            // appear in the configuration.
            var borders = new Dictionary<string, string>(StringComparer.Ordinal);

            KeyValueConfigurationCollection customCssValues = WebInterfaceSection.ReadOnlyInstance.BrandableUIElement.CustomCssValues;
            foreach (KeyValueConfigurationElement customCssValue in customCssValues)
            {
                ret[customCssValue.Key] = customCssValue.Value;

                // if a background color is set then automatically set a border of a lighter color for "BackColor" named selectors
                 if(customCssValue.Key.EndsWith(backColorSuffix, StringComparison.Ordinal))
                 {
                     // String.Replace swaps every occurrence of the suffix, so for example
                     // Menu.BackColor becomes Menu.BorderColor.
                     string borderName = customCssValue.Key.Replace(backColorSuffix, borderColorSuffix);
                     string borderValue = CreateBorderColor(customCssValue.Value);
                     borders[borderName] = borderValue;
                 }
            }

            foreach (KeyValuePair<string, string> border in borders)
            {
                // A configured border colour is kept, and the derived one only fills a gap.
                if(!ret.ContainsKey(border.Key))
                {
                    ret.Add(border.Key, border.Value);
                }
            }

            return ret;
        }

        private static string CreateBorderColor(string value)
        {
            if(string.IsNullOrEmpty(value)) return value;

            try
            {
                var color = ColorTranslator.FromHtml(value);
                // Each channel is scaled and truncated. For example, #C08040 gives 192*0.75=144,
                // 128*0.75=96 and 64*0.75=48, which makes #906030.
                var r = (byte) (color.R*borderConverterK);
                var g = (byte) (color.G*borderConverterK);
                var b = (byte) (color.B*borderConverterK);
                var borderColor = Color.FromArgb(color.A, r, g, b);
                return ColorTranslator.ToHtml(borderColor);
            }
            catch (Exception)
            {
                // returns value itself
                return value;
            }
        }
    }
}

using System;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// Provides a viewer adapter for DN controls.
    /// </summary>
    public class DNViewerAdapter : ValueViewerAdapter
    {
        /// <summary>
        /// Creates the viewer for not null value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value to create viewer for.</param>
        /// <param name="configParameters">The viewer config parameters.</param>
        /// <returns>
        /// A <c>Label</c> control containing a string container of the object.
        /// </returns>
        protected override WebControl CreateViewerForNotNullValue(ValueViewContext context,
                                    object value, KeyValueConfigurationCollection configParameters)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string strValue = ValueProcessorHelper.EnsureParemeterIsCorrectType<string>(value);
            // The stored string is parsed as a DN to get the display name and the domain.
            DN dn = new DN(strValue);

            // The short name is HTML-encoded because it becomes Label or HyperLink text. The
            // tooltip is set from the unencoded full name.
            string shortName = HttpUtility.HtmlEncode(AdsiHelper.ExtractObjectName(dn));

            string fullName = AdsiHelper.GetObjectFullName(dn);
            // When links are disabled, only the name is shown, with the full name as a tooltip.
            if (context.DoNotUseLinks)
            {
                return new Label { Text = shortName, ToolTip = fullName };
            }
            // The link path is built from the domain taken from the DN, plus the original DN
            // string.
            AdsPath ldapPath = new AdsPath(Transform.ExtractDomainNameFromDN(dn), strValue);
            HyperLink link = new HyperLink();
            link.NavigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", ldapPath.ToString());
            link.Text = shortName;
            link.ToolTip = fullName;

            return link;
        }
    }
}

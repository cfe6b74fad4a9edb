/*
 * Shows a load error as a small error icon inside an inert link, with the error text in a tooltip
 * attached to that link. ErrorMessage stores its value in the tooltip's text, and the control
 * hides itself at pre-render when the text is null or empty. INamingContainer scopes the "Lnk" and
 * "TTip" IDs, so several viewers can exist on one page.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Implements a viewer for the error that appears during loading a mailbox feature data.
    /// </summary>
    public class MailboxFeatureLoadParametersErrorViewer : Panel, INamingContainer
    {
        private const string DefaultCssClass = "mboxErrorViewer";

        private ToolTip toolTip;

        protected override void CreateChildControls()
        {
            HyperLink errIndicatorLink = new HyperLink();
            errIndicatorLink.ID = "Lnk";
            this.Controls.Add( errIndicatorLink );

            // Sets the link to performing nothing.
            errIndicatorLink.NavigateUrl = "javascript:{}";
            errIndicatorLink.ToolTip = global::Resources.Strings.ViewDetails;

            Image errIconImage = new Image();
            errIndicatorLink.Controls.Add( errIconImage );
            errIconImage.ImageUrl = CommonImages.BuildMessageTypeIconUrl( "error.small.png" );

            toolTip = new ToolTip();
            toolTip.ID = "TTip";
            this.Controls.Add( toolTip );
            // The tooltip finds the link by its ID, which works because both controls share this
            // naming container.
            toolTip.TargetControlID = errIndicatorLink.ID;
            toolTip.Width = new Unit( 250, UnitType.Pixel );
        }

        protected override void OnPreRender( EventArgs e )
        {
            base.OnPreRender( e );

            // With no message the whole viewer is hidden, so no icon is rendered.
            if( String.IsNullOrEmpty( ErrorMessage ) )
            {
                Visible = false;
            }
        }

        protected override void BuildCssClass( StringBuilder cssClassBuilder )
        {
            if( cssClassBuilder == null )
            {
                throw new ArgumentNullException( "cssClassBuilder" );
            }

            base.BuildCssClass( cssClassBuilder );

            // Adds "mboxErrorViewer" and "inline-block" after the base classes so the viewer sits
            // inline with the surrounding content.
            HtmlUtils.AddCssClass( cssClassBuilder, DefaultCssClass );
            HtmlUtils.AddCssClass( cssClassBuilder, "inline-block" );
        }

        /// <summary>
        /// Gets/sets the error description to show.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // The tooltip is created in CreateChildControls, so it must exist before its text
                // is read or written. That lets ErrorMessage be used at any point in the
                // lifecycle.
                EnsureChildControls();

                return toolTip.Text;
            }
            set
            {
                EnsureChildControls();

                toolTip.Text = value;
            }
        }
    }
}

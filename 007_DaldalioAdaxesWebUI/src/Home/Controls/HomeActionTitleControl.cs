/*
 * Heading for a home action. It renders as an h1 that holds a title label and, when a step number
 * is set, a localized step label. The title lives in the child label, while the step number is
 * kept in view state across postbacks. Render builds the step text just before output. The
 * explicit IControl members forward context, page, URL resolution and lifecycle events to the
 * underlying ASP.NET control, so code that holds only the interface can use them.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Home.Controls;
using Daldalio.Adaxes.Web.Utils;

using ResourceStrings = Resources.HomeStrings;

namespace Daldalio.Adaxes.Web.UI.Home.Controls
{
    public class HomeActionTitleControl : WebControl, IHomeActionTitleControl, INamingContainer
    {
        private const string defaultCssClass = "homeActionTitleCtrl";
        private const string titleLabelCssClass = "homeActionTitleCtrl-titleLbl";
        private const string stepLabelCssClass = "homeActionTitleCtrl-stepLbl";

        private Label titleLabel;
        private Label stepLabel;


        IHttpContext IControl.Context
        {
            get
            {
                // Wraps the ASP.NET HttpContext of this control in the IHttpContext abstraction.
                return HttpContextImpl.GetCurrent(Context);
            }
        }

        Web.Common.Pages.IPage IControl.Page
        {
            get
            {
                // The cast requires the hosting page to implement IPage; any other page makes it
                // throw InvalidCastException.
                return (Web.Common.Pages.IPage)Page;
            }
        }

        public string Title
        {
            get
            {
                // Title is read from and written to the label, so the child controls must exist
                // first.
                EnsureChildControls();

                return titleLabel.Text;
            }
            set
            {
                EnsureChildControls();

                titleLabel.Text = value;
            }
        }

        public int? StepNumber
        {
            get
            {
                // Null means no step number, and Render then hides the step label.
                return (int?)ViewState["StepNumber"];
            }
            set
            {
                ViewState["StepNumber"] = value;
            }
        }

        protected override void CreateChildControls()
        {
            titleLabel = new Label();
            this.Controls.Add(titleLabel);
            titleLabel.CssClass = titleLabelCssClass;

            stepLabel = new Label();
            this.Controls.Add(stepLabel);
            stepLabel.CssClass = stepLabelCssClass;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            // Fills the resource template with the current culture; for example, StepNumber 2
            // replaces the template's {0} with "2".
            if (StepNumber != null)
            {
                stepLabel.Text = String.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    ResourceStrings.StepTemplate,
                    StepNumber.Value);
            }
            else
            {
                stepLabel.Visible = false;
            }

            // Adds this control's own class and "clear" to whatever CssClass the page already set.
            this.CssClass = HtmlUtils.AddCssClass(CssClass, defaultCssClass + " clear");
            base.Render(writer);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Changes the outer tag from WebControl's default span to h1.
                return HtmlTextWriterTag.H1;
            }
        }

        string IControl.ResolveUrl(string relativeUrl)
        {
            // Forwards to Control.ResolveUrl so callers through IControl get the same resolution.
            return this.ResolveUrl(relativeUrl);
        }

        /// <summary>
        /// These explicit IControl events attach handlers straight to the ASP.NET lifecycle events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}

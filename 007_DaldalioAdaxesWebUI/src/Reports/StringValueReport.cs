/*
 * Abstract base for reports whose only option is one text value. CreateOptionsControl builds a
 * panel holding a caption label, a non-breaking space and a 250-pixel text box. That box's text is
 * the report's whole saved state through SaveState and LoadState. Subclasses set the caption and
 * initial text through CaptionLabel and StringValueTextBox, and read the value through
 * StringValue. DefaultValue is * unless overridden.
 */
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Web.UI.WebControls;
using System.Web.UI;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public abstract class StringValueReport : Report
    {
        private const string defaultValue = "*";

        public virtual string DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// This and StringValueTextBox call EnsureOptionsControlCreated before returning the field.
        /// StringValue does not, and reads whatever the field holds.
        /// </summary>
        protected Label CaptionLabel
        {
            get
            {
                EnsureOptionsControlCreated();
                return captionLabel;
            }
        }
        protected string StringValue
        {
            get
            {
                return valueTextBox.Text;
            }
        }
        protected TextBox StringValueTextBox
        {
            get
            {
                EnsureOptionsControlCreated();
                return valueTextBox;
            }
        }

        #region Overrides of Report

        protected override Control CreateOptionsControl()
        {
            Panel panel = new Panel();

            captionLabel = new Label();
            panel.Controls.Add(captionLabel);

            panel.Controls.Add(new LiteralControl("&nbsp;"));

            valueTextBox = new TextBox();
            panel.Controls.Add(valueTextBox);
            // A fixed ID lets the posted value be matched back to this box on postback.
            valueTextBox.ID = "StringValueTextBox";
            valueTextBox.Width = new Unit(250, UnitType.Pixel);
            valueTextBox.CssClass = "textBox";

            return panel;
        }

        /// <summary>
        /// The label and box are created together in CreateOptionsControl, so checking the label
        /// alone decides whether both are disposed. The fields are nulled so a second call does
        /// nothing. base.Dispose runs in finally even if disposing a child throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!Disposed)
                {
                    if (disposing && captionLabel != null)
                    {
                        captionLabel.Dispose();
                        captionLabel = null;

                        valueTextBox.Dispose();
                        valueTextBox = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The state string is the raw box text. Going through StringValueTextBox makes sure the
        /// options control exists before the text is restored.
        /// </summary>
        protected override void LoadState(string state)
        {
            StringValueTextBox.Text = state;
        }

        protected override string SaveState()
        {
            return StringValueTextBox.Text;
        }

        #endregion


        protected StringValueReport()
        {
        }


        #region Private Fields

        private Label captionLabel;
        private TextBox valueTextBox;

        #endregion
    }
}

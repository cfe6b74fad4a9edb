/*
 * Edits a 64-bit timestamp through three radio choices: unspecified, never, or a picked date and
 * time. The Value getter turns the choice into a long: never is long.MaxValue, unspecified or no
 * date is 0, and a date becomes a Windows file time. The setter sorts a long back into one of the
 * choices. Children are built lazily, and all three radios share a group named after the client
 * ID. Derived editors may supply an initial year, month and day span for the client script.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;
    using global::Resources;
    using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
    using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;

    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/TimeStampEditor.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.TimeStampEditor")]
    [ValidationProperty("Value")]
    public class TimeStampEditor : ScriptControlBase
    {
        private const string unspecifiedPanelCssClass = "tsEditor-unspecifiedPnl";
        private const string defaultCssClass = "tsEditor";
        private const string neverPanelCssClass = "tsEditor-neverPnl";
        private const string selectDatePanelCssClass = "tsEditor-selectDatePnl";
        private const string unspecifiedRadioButtonCssClass = "tsEditor-unspecifiedRBtn";
        private const string neverRadioButtonCssClass = "tsEditor-neverRBtn";
        private const string selectDateRadioButtonCssClass = "tsEditor-selectDateRBtn";
        private const string selectDatePickerCssClass = "tsEditor-selectDatePicker";

        /// <summary>
        /// Created in CreateChildControls. Each protected accessor calls EnsureChildControls first,
        /// so none of them returns null.
        /// </summary>
        private Panel unspecifiedPanel;
        private RadioButton unspecifiedRadioButton;
        private Panel neverPanel;
        private RadioButton neverRadioButton;
        private Panel selectDatePanel;
        private RadioButton selectDateRadioButton;
        private DateTimePicker selectDatePicker;

        #region DOM generation
        protected override void CreateChildControls()
        {
            this.unspecifiedPanel = new Panel();
            this.Controls.Add(this.unspecifiedPanel);
            this.unspecifiedPanel.CssClass = unspecifiedPanelCssClass;

            this.unspecifiedRadioButton = new RadioButton();
            this.unspecifiedRadioButton.ID = "URBtn";
            this.unspecifiedPanel.Controls.Add(this.unspecifiedRadioButton);
            this.unspecifiedRadioButton.Text = Strings.Unspecified;
            this.unspecifiedRadioButton.Checked = false;
			this.unspecifiedRadioButton.CssClass = unspecifiedRadioButtonCssClass + " radioBtn";

            this.neverPanel = new Panel();
            this.Controls.Add(this.neverPanel);
            this.neverPanel.CssClass = neverPanelCssClass;

            this.neverRadioButton = new RadioButton();
            this.neverRadioButton.ID = "NRBtn";
            this.neverPanel.Controls.Add(this.neverRadioButton);
            this.neverRadioButton.Text = Strings.Never;
			this.neverRadioButton.CssClass = neverRadioButtonCssClass + " radioBtn";

            this.selectDatePanel = new Panel();
            this.Controls.Add(this.selectDatePanel);
            this.selectDatePanel.CssClass = selectDatePanelCssClass;

            this.selectDateRadioButton = new RadioButton();
            this.selectDateRadioButton.ID = "SRBtn";
            this.selectDatePanel.Controls.Add(this.selectDateRadioButton);
            this.selectDateRadioButton.Text = ManageDirectoryStrings.SpecifyDateAndTime;
            this.selectDateRadioButton.Checked = false;
			this.selectDateRadioButton.CssClass = selectDateRadioButtonCssClass + " radioBtn";

            this.selectDatePicker = new DateTimePicker();
            this.selectDatePicker.ID = "SDPicker";
            this.selectDatePanel.Controls.Add(this.selectDatePicker);
            this.selectDatePicker.CssClass = selectDatePickerCssClass;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.EnsureChildControls();

            // Uses the ClientID as the group name so the radios of two editors on one page stay in
            // separate groups. The children must already exist, hence the EnsureChildControls call
            // just before.
            this.neverRadioButton.GroupName = this.ClientID;
            this.unspecifiedRadioButton.GroupName = this.ClientID;
            this.selectDateRadioButton.GroupName = this.ClientID;
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (!this.Enabled)
            {
                // Exposes the disabled state to the client side as a data attribute.
                writer.AddAttribute("data-disabled", "disabled");
            }

            base.AddAttributesToRender(writer);
        }

		protected override bool IsClientSideInjectionEnabled
		{
			get { return true; }
		}

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			// The "inline-block" class is appended after the editor's own default class.
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

			// Added to the descriptor only when a derived editor returns a span. The base property
			// returns null, so by default nothing is sent.
			var initValueTimespan = this.InitValueTimeSpan;
			if (initValueTimespan != null)
			{
				descriptor.AddProperty("initValueTimespan", initValueTimespan.Value);
			}
        }
        #endregion

        #region value property accessor
        public virtual long Value
        {
            get
            {
                this.EnsureChildControls();

                // Checks run in a fixed order: never beats unspecified, and then the picker is
                // read. If no radio is checked, the picker still decides, giving 0 when it is
                // empty.
                if (this.neverRadioButton.Checked)
                {
                    return long.MaxValue;
                }

                if (this.unspecifiedRadioButton.Checked)
                {
                    return 0;
                }

                var timestamp = this.selectDatePicker.Value;
                if (timestamp.HasValue == false)
                {
                    return 0;
                }

                // ToFileTime counts 100-nanosecond intervals since 1601-01-01 UTC, converting
                // local times to UTC first. For example, 2000-01-01 00:00 UTC gives
                // 125911584000000000.
                return timestamp.Value.ToFileTime();
            }
            set
            {
                this.EnsureChildControls();

                // IsNever is tested before IsUnspecified, and anything else is treated as a date.
                // Every branch sets all three radios so exactly one is checked, and the picker is
                // cleared for the two non-date cases.
                if (Adsi.AdsLargeInteger.IsNever(value))
                {
                    this.neverRadioButton.Checked = true;
                    this.unspecifiedRadioButton.Checked = false;
                    this.selectDateRadioButton.Checked = false;
                    this.selectDatePicker.Value = null;
                }
                else if (Adsi.AdsLargeInteger.IsUnspecified(value))
                {
                    this.neverRadioButton.Checked = false;
                    this.unspecifiedRadioButton.Checked = true;
                    this.selectDateRadioButton.Checked = false;
                    this.selectDatePicker.Value = null;
                }
                else
                {
                    this.neverRadioButton.Checked = false;
                    this.unspecifiedRadioButton.Checked = false;
                    this.selectDateRadioButton.Checked = true;

                    var dateTime = Adsi.Utils.AdsiConvert.ToDateTime(value);
                    this.selectDatePicker.Value = dateTime;
                }
            }
        }
        #endregion

        public virtual bool IsTimeEditorVisible
        {
            // Passes straight through to the picker. The getter of SelectDatePicker builds the
            // children first.
            get { return this.SelectDatePicker.IsTimeEditorVisible; }
            set { this.SelectDatePicker.IsTimeEditorVisible = value; }
        }

        protected Panel NeverPanel
        {
            get
            {
                this.EnsureChildControls();
                return this.neverPanel;
            }
        }

        protected RadioButton NeverRadioButton
        {
            get
            {
                this.EnsureChildControls();
                return this.neverRadioButton;
            }
        }

        protected Panel UnspecifiedPanel
        {
            get
            {
                this.EnsureChildControls();
                return this.unspecifiedPanel;
            }
        }

        protected RadioButton UnspecifiedRadioButton
        {
            get
            {
                this.EnsureChildControls();
                return this.unspecifiedRadioButton;
            }
        }

        protected Panel SelectDatePanel
        {
            get
            {
                this.EnsureChildControls();
                return this.selectDatePanel;
            }
        }

        protected RadioButton SelectDateRadioButton
        {
            get
            {
                this.EnsureChildControls();
                return this.selectDateRadioButton;
            }
        }

        protected DateTimePicker SelectDatePicker
        {
            get
            {
                this.EnsureChildControls();
                return this.selectDatePicker;
            }
        }

        protected virtual ClientSideInitValueTimeSpan? InitValueTimeSpan
        {
            // Null in the base class. Override it to give the client script an initial span in
            // years, months and days.
            get { return null; }
        }

		/// <summary>
		/// Read-only triple of years, months and days. The default struct value is zero for all
		/// three.
		/// </summary>
		protected struct ClientSideInitValueTimeSpan
		{
			private int years;
			private int months;
			private int days;

			public ClientSideInitValueTimeSpan(int years, int months, int days)
			{
				this.years = years;
				this.months = months;
				this.days = days;
			}

			public int Years
			{
				get { return this.years; }
			}

			public int Months
			{
				get { return this.months; }
			}

			public int Days
			{
				get { return this.days; }
			}
		}
    }
}

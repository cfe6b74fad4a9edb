#region Imports

using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Web.UI.Core;
using Resources;

#endregion

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// A control for the editing the Account-Expires attribute.
	/// </summary>
	[ClientScriptReference(
		ScriptFilePath="~/ClientSide/Controls/ManageDirectory/AccountExpirationEditorControl.js")]
	[PersistChildren(true)]
	[ParseChildren(false)]
	[ClientScriptComponentType("Daldalio.Adaxes.AccountExpirationEditorControl")]
	public class AccountExpirationEditor : ScriptControlBase, INamingContainer
	{
		#region Constants

		private const string pickerID = "picker";
		private const string calendarID = "calendar";
		private const string calendarLinkID = "calendarLink";
		private const string calendarImageButtonID = "cib";
		private const string calendarPanelID = "calendarPanel";
		private const string endOfRadioButtonID = "eorb";
		private const string neverRadioButtonID = "nrb";
		/// <summary>
		/// Int64.MaxValue, the value the Account-Expires attribute holds for an account that never
		/// expires; Value returns it when "Never" is checked.
		/// </summary>
		private const long accountNeverExpire = 9223372036854775807;

		#endregion

		#region Fileds

		/// <summary>
		/// Popup calendar opened from the icon link; the picker below is the inline date box that
		/// holds the chosen date.
		/// </summary>
		private ComponentArt.Web.UI.Calendar calendar;
		private HyperLink calendarLink;
		private Image calendarIcon;
		private CultureInfo culture = null;
		private Panel endOfRowPanel;
		private RadioButton endOfRadioButton;
		private RadioButton neverRadioButton;
		private ComponentArt.Web.UI.Calendar picker;		

		#endregion

		#region Properties

		/// <summary>
		/// Gets or set a css class for the calendar.
		/// </summary>
		[DefaultValue("")]
		public string CalendarCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.CalendarCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.CalendarCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the calendar icon url.
		/// </summary>
		[DefaultValue("")]
		public string CalendarIconUrl
		{
			get
			{
				EnsureChildControls();
				return calendarIcon.ImageUrl;
			}
			set
			{
				EnsureChildControls();
				calendarIcon.ImageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for calendar month's title.
		/// </summary>
		[DefaultValue("")]
		public string CalendarMonthCssClass
		{
			get
			{
				EnsureChildControls();
				return calendar.MonthCssClass;
			}
			set
			{
				EnsureChildControls();
				calendar.MonthCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the url for the 'go forward to next period' image button.
		/// </summary>
		[DefaultValue("")]
		[UrlProperty]
		public string CalendarNextImageUrl
		{
			get
			{
				EnsureChildControls();
				return this.calendar.NextImageUrl;
			}
			set
			{
				EnsureChildControls();
				this.calendar.NextImageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the url for the 'go back to previous period' image button.
		/// </summary>
		[DefaultValue("")]
		[UrlProperty]
		public string CalendarPrevImageUrl
		{
			get
			{
				EnsureChildControls();
				return this.calendar.PrevImageUrl;
			}
			set
			{
				EnsureChildControls();
				this.calendar.PrevImageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the calender's title.
		/// </summary>
		[DefaultValue("")]
		public string CalendarTitleCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.TitleCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.TitleCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets  the current validation culture.
		/// </summary>
		/// <value>The culture.</value>
		public CultureInfo Culture
		{
			get
			{
				return this.culture == null ? CultureInfo.CurrentCulture : this.culture;
			}
			set
			{
				this.culture = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this control is enabled.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				// Creates the children first, so Enabled can be read before they exist.
				EnsureChildControls();
				return neverRadioButton.Enabled;
			}
			set
			{
				EnsureChildControls();

				neverRadioButton.Enabled = value;
				endOfRadioButton.Enabled = value;
				picker.Enabled = value;
				// The calendar link is hidden instead of disabled, and BuildScriptDescriptor then
				// leaves out its client element property.
				calendarLink.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the day's header.
		/// </summary>
		[DefaultValue("")]
		public string DayHeaderCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.DayHeaderCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.DayHeaderCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for day when mouse hovers over it.
		/// </summary>
		[DefaultValue("")]
		public string DayHoverCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.DayHoverCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.DayHoverCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a day.
		/// </summary>
		[DefaultValue("")]
		public string DayCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.DayCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.DayCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets url to image for calendar navigation buttons.
		/// </summary>
		[DefaultValue("")]
		public string ImagesBaseUrl
		{
			get
			{
				EnsureChildControls();
				return this.calendar.ImagesBaseUrl;
			}
			set
			{
				EnsureChildControls();
				this.calendar.ImagesBaseUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a month.
		/// </summary>
		[DefaultValue("")]
		public string MonthCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.MonthCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.MonthCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the url for the 'go forward to next period' image button.
		/// </summary>
		[DefaultValue("")]
		public string NextImageUrl
		{
			get
			{
				EnsureChildControls();
				return this.calendar.NextImageUrl;
			}
			set
			{
				EnsureChildControls();
				this.calendar.NextImageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the next and previous month links.
		/// </summary>
		[DefaultValue("")]
		public string NextPrevCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.NextPrevCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.NextPrevCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for a day from other month.
		/// </summary>
		[DefaultValue("")]
		public string OtherMonthDayCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.OtherMonthDayCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.OtherMonthDayCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the date picker input box.
		/// </summary>
		[DefaultValue("")]
		public string PickerCssClass
		{
			get
			{
				EnsureChildControls();
				return this.picker.PickerCssClass;
			}
			set
			{
				EnsureChildControls();
				this.picker.PickerCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of this <see cref="AccountExpirationEditor"/>.
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		public Unit PickerWidth
		{
			get
			{
				EnsureChildControls();
				return this.picker.Width;
			}
			set
			{
				EnsureChildControls();
				this.picker.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the url for the 'go back to previous period' image button.
		/// </summary>
		[DefaultValue("")]
		public string PrevImageUrl
		{
			get
			{
				EnsureChildControls();
				return this.calendar.PrevImageUrl;
			}
			set
			{
				EnsureChildControls();
				this.calendar.PrevImageUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the selected day.
		/// </summary>
		[DefaultValue("")]
		public string SelectedDayCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.SelectedDayCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.SelectedDayCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the css class for the selected month.
		/// </summary>
		[DefaultValue("")]
		public string SelectMonthCssClass
		{
			get
			{
				EnsureChildControls();
				return this.calendar.SelectMonthCssClass;
			}
			set
			{
				EnsureChildControls();
				this.calendar.SelectMonthCssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the account expiration.
		/// </summary>
		public IADsLargeInteger Value
		{
			get
			{
				EnsureChildControls();

				// "Never" is tested first, so whatever the picker holds is ignored while "Never"
				// is checked.
				if (neverRadioButton.Checked)
				{
					return new AdsLargeInteger(accountNeverExpire);
				}
				else
				{
					// The stored value is the moment the account expires, so the day after the
					// chosen date is written; choosing 10 March stores 11 March at the same time
					// of day, and the account stays usable through 10 March.
					return AdsiConvert.ToAdsLargeInteger(picker.SelectedDate.AddDays(1));
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				EnsureChildControls();
				
				if (IsAccountExpirationNeverValue(value))
				{
					neverRadioButton.Checked = true;
					endOfRadioButton.Checked = false;

					SetPickerEnabledState(false);
				}
				else
				{
					neverRadioButton.Checked = false;
					endOfRadioButton.Checked = true;

					SetPickerEnabledState(true);

					// Both the maximum value and zero count as "never", so only other values reach
					// this conversion.
					DateTime expDate = AdsiConvert.ToDateTime(value);

					// Reverses the one-day shift of the getter, so a stored 11 March shows as 10
					// March and a read, write and read again round-trips unchanged.
					picker.SelectedDate = expDate.AddDays(-1);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// When overridden in a derived class, specifies the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> value that corresponds to this Web server control. This value is used to initialize the <see cref="P:System.Web.UI.WebControls.WebControl.TagKey"/> property.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> enumeration values.</returns>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		/// <summary>
		/// To build a script descriptor.
		/// </summary>
		/// <param name="descriptor">script descriptor to be built.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			base.BuildScriptDescriptor(descriptor);

			// The calendar and picker are passed by client ID as component references, while the
			// link and radio buttons are passed as DOM elements.
			descriptor.AddProperty(calendarID, calendar.ClientID);

			if (calendarLink.Visible)
			{
				descriptor.AddElementProperty(calendarLinkID, calendarLink.ClientID);
			}

			descriptor.AddElementProperty("endOfRadioButton", this.endOfRadioButton.ClientID);
			descriptor.AddElementProperty("neverRadioButton", this.neverRadioButton.ClientID);
			descriptor.AddProperty(pickerID, this.picker.ClientID);
		}

		/// <summary>
		/// Builds the section with RadioButtons and calendar.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Create a Panel
			// Never |EndOf| pickerControl | calendarLink
			Panel mainPanel = new Panel();
			this.Controls.Add(mainPanel);

			// Never 
			this.neverRadioButton = new RadioButton();
			this.neverRadioButton.ID = neverRadioButtonID;
			mainPanel.Controls.Add(neverRadioButton);
			// Both radio buttons share this group name, so the browser lets only one of them be
			// checked.
			neverRadioButton.GroupName = "ChooseExpiration";
			neverRadioButton.Text = Strings.Never;
			// A new editor starts on "Never" until Value is set.
			neverRadioButton.Checked = true;

			// Add a panel for the 'end of' row and float it left
			this.endOfRowPanel = new Panel();
			endOfRowPanel.ID = calendarPanelID;
			Controls.Add(endOfRowPanel);
			endOfRowPanel.Style["float"] = "left";
			
			// Create an inner panel
			Panel endOfPanel = new Panel();
			this.endOfRowPanel.Controls.Add(endOfPanel);

			// And float it left
			endOfPanel.Style["float"] = "left";
			endOfPanel.Style[HtmlTextWriterStyle.PaddingRight] = "3px";
			
			// Show EndOf radio button
			this.endOfRadioButton = new RadioButton();
			this.endOfRadioButton.ID = endOfRadioButtonID;
			endOfPanel.Controls.Add(endOfRadioButton);
			endOfRadioButton.GroupName = "ChooseExpiration";
			endOfRadioButton.Text = Strings.EndOf;
			endOfRadioButton.Checked = false;

			// Create the next float panel for textbox
			Panel eorbPanel = new Panel();
			this.endOfRowPanel.Controls.Add(eorbPanel);

			// Float it
			eorbPanel.Style["float"] = "left";
			eorbPanel.Style[HtmlTextWriterStyle.PaddingRight] = "3px";

			// Create picker
			this.picker = new ComponentArt.Web.UI.Calendar();
			this.picker.ID = pickerID;
			eorbPanel.Controls.Add(picker);
			picker.ControlType = CalendarControlType.Picker;
			picker.PickerFormat = DateTimeFormatType.ShortDate;

			// And a third and last panel for image button calendar
			Panel imageButtonPanel = new Panel();
			this.endOfRowPanel.Controls.Add(imageButtonPanel);

			// Float it, set spacing
			imageButtonPanel.Style["float"] = "left";
			imageButtonPanel.Style[HtmlTextWriterStyle.PaddingTop] = "3px";
			imageButtonPanel.Style[HtmlTextWriterStyle.PaddingBottom] = "3px";

			// Add link for calendar
			this.calendarLink = new HyperLink();
			this.calendarLink.ID = calendarLinkID;
			imageButtonPanel.Controls.Add(calendarLink);
			// The link only serves as a click target for the client script; the script-block URL
			// keeps the browser from navigating away.
			calendarLink.NavigateUrl = "javascript:{}";

			// Add image
			this.calendarIcon = new Image();
			calendarIcon.ID = calendarImageButtonID;
			calendarLink.Controls.Add(calendarIcon);

			// Create calendar, that will be shown as a popup
			// When user clicks on the image link
			this.calendar = new ComponentArt.Web.UI.Calendar();
			calendar.ID = calendarID;
			this.Controls.Add(calendar);
			calendar.AllowMonthSelection = false;
			calendar.AllowMultipleSelection = false;
			calendar.AllowWeekSelection = false;
			calendar.ControlType = CalendarControlType.Calendar;
			calendar.DayNameFormat = DayNameFormat.FirstTwoLetters;
			// Manual popup means the calendar opens only when client script shows it, here from
			// the link.
			calendar.PopUp = CalendarPopUpType.Manual;
			calendar.SwapSlide = SlideType.None;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Set at PreRender because ClientID is final only once the control sits in the page
			// tree; the popup is placed against the whole "end of" row.
			calendar.PopUpExpandControlId = endOfRowPanel.ClientID;

			// Brings the picker in line with the radio state after postback and after Value was
			// set; the picker stays disabled if the whole editor is disabled.
			SetPickerEnabledState(!neverRadioButton.Checked);
		}

		private static bool IsAccountExpirationNeverValue(IADsLargeInteger value)
		{
			// Int64.MaxValue || 0
			return value.LowPart == unchecked((int)uint.MaxValue)
				&& value.HighPart == int.MaxValue ||
				value.LowPart == 0 && value.HighPart == 0;
		}

		/// <summary>
		/// Enabling is gated on the editor's Enabled, so true never overrides a disabled editor;
		/// false always disables the picker.
		/// </summary>
		private void SetPickerEnabledState(bool value)
		{
			if (value)
			{
				if (Enabled)
				{
					picker.Enabled = true;
				}
			}
			else
			{
				picker.Enabled = false;
			}
		}
		#endregion
	}
}

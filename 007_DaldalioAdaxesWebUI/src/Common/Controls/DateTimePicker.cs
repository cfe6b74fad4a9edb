using System;
using System.Drawing.Design;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a control to select a date and time.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.DateTimePicker")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DateTimePicker.js")]
	[ValidationProperty("Value")]
	public class DateTimePicker: ScriptControlBase, INamingContainer
	{
		#region Constants declaration

		/// <summary>
		/// The default css class.
		/// </summary>
		private const string defaultCssClass = "dateTimePicker";

		/// <summary>
		/// Css class for the dateTextBox.
		/// </summary>
		private const string dateTextBoxCssClass = "dateTimePicker-dateExTBox";
		
		/// <summary>
		/// Css class for the timeTextBox.
		/// </summary>
		private const string timeTextBoxCssClass = "dateTimePicker-timeTBox";
		#endregion

		#region Private fields declaration
		
		/// <summary>
		/// A text box for entering the date.
		/// </summary>
		private ExtendedTextBox dateTextBox;

		/// <summary>
		/// A text box for entering the time.
		/// </summary>
		private TextBox timeTextBox;
		#endregion

		#region -- ScriptControlBase overrides --

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use
		/// composition-based implementation to create any child controls they contain in preparation
		/// for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The ID is fixed, so the child's client ID stays stable for the client script.
			dateTextBox = new ExtendedTextBox();
			dateTextBox.ID = "DTBox";
			// The control is added to Controls before its properties are set, so it joins the tree
			// and view state tracking first.
			Controls.Add(dateTextBox);
			dateTextBox.CssClass = dateTextBoxCssClass;
			// The width is in pixels, for the calendar button inside the date text box.
			dateTextBox.ButtonWidth = 19;

			timeTextBox = new TextBox();
			timeTextBox.ID = "TTBox";
			Controls.Add(timeTextBox);
			timeTextBox.CssClass = timeTextBoxCssClass + " inline-block";
		}

		/// <summary>
		/// When it is overridden in a class derived from <see cref="T:System.Web.UI.WebControls.WebControl"></see>, gets a value that corresponds to a <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> value that represents the HTML element that the control renders in a page.
		/// </summary>
		/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"></see> values.</returns>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// Builds string that represent css class attribute value.
		/// </summary>
		/// <param name="cssClassBuilder">The object builder for building the css class attribute value.</param>
		/// <exception cref="ArgumentNullException">Css class builder is null.</exception>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
			HtmlUtils.AddCssClass(cssClassBuilder, "inline-block");
		}

		/// <summary>
		/// Gets a value indicating whether the client-side control injection is enabled in the
		/// derived controls.
		/// </summary>
		/// <returns>true.</returns>
		/// <remarks>This control has it's own client scripting like any another control, 
		/// so we have to enable the client-side control injection.</remarks>
		protected override bool IsClientSideInjectionEnabled
		{
			get { return true; }
		}
		#endregion

		#region -- Public properties --

		/// <summary>
		/// Gets or sets whether the editing field for time is visible to the user.
		/// </summary>
		/// <value><b>True</b> if the editing field for time is visible to the user,
		/// otherwise <b>False</b>.</value>
		public bool IsTimeEditorVisible
		{
			get
			{
				// The child text boxes exist only after EnsureChildControls, so this call must
				// come first.
				EnsureChildControls();
				return timeTextBox.Visible;
			}
			set
			{
				EnsureChildControls();
				timeTextBox.Visible = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public DateTime? Value
		{
			get
			{
				EnsureChildControls();

				// An empty date gives null whatever the time box holds.
				if (string.IsNullOrEmpty(dateTextBox.Text))
					return null;
				
				DateTime date;
				// The date is parsed with the current culture, so it must be in the format the
				// setter wrote for that culture.
				if (DateTime.TryParse(dateTextBox.Text, CultureInfo.CurrentCulture,
									  DateTimeStyles.None, out date) == false)
				{
					// An unparsable date gives null instead of throwing, so validators see no
					// value.
					return null;
				}
				
				DateTime time;
				// A missing or unparsable time is ignored, and the date keeps its parsed time
				// part.
				if (string.IsNullOrEmpty(timeTextBox.Text) == false &&
					DateTime.TryParseExact(timeTextBox.Text, "t",
										   CultureInfo.CurrentCulture, DateTimeStyles.None,
										   out time))
				{
					// Only hours and minutes are added. For example, "2:30 PM" gives 14 hours and
					// 30 minutes.
					date = date.AddHours(time.Hour).AddMinutes(time.Minute);
				}

				return date;
			}
			set
			{
				EnsureChildControls();

				if (value.HasValue == false)
				{
					// Null clears both boxes, so a later read returns null.
					dateTextBox.Text = string.Empty;
					timeTextBox.Text = string.Empty;
					return;
				}

				dateTextBox.Text = value.Value.ToString(HtmlUtils.GetDateFormat(), CultureInfo.CurrentCulture);
				// The short time pattern "t" is also the exact format the getter expects to parse.
				timeTextBox.Text = value.Value.ToString("t", CultureInfo.CurrentCulture);
			}
		}
		#endregion
	}
}

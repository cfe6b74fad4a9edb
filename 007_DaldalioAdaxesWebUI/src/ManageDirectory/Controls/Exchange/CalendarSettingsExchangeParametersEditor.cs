/*
 * Builds the edit form for a mailbox's calendar attendant settings: one master check box plus four
 * option check boxes grouped in a panel beneath it. The presenter created by CreatePresenter
 * reaches these check boxes only through the explicit view interface. Those getters call
 * EnsureChildControls, so the controls exist whenever the presenter first touches them. At render
 * time the options are disabled on the server when the master box is unchecked. A client onclick
 * script then keeps them in step as the user toggles the master box, without a postback.
 */
using System;
using System.Web.UI;
using System.Text;
using System.Web;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using CheckBox=Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using Panel=Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Control (view) of exchange calendar parameters tab.
	/// </summary>
	public class CalendarSettingsExchangeParametersEditor : ExchangeParametersEditor,
		CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor
	{
		// CSS
		private const string DefaultCssClass = "calendarSettingEditor";
		/// <summary>
		/// Applied to the panel that wraps the four dependent options.
		/// </summary>
		private const string CalendarOptionsPanelCssClass = "calendarSettingEditor-optionsPanel";

		// members
		private CheckBox calendarAttendantCheckBox;
		/// <summary>
		/// The four option check boxes depend on the master calendar attendant check box and all
		/// live inside calendarAttendantPanel.
		/// </summary>
		private CheckBox removeForwardedMeetingNotificationsCheckBox;
		private CheckBox removeOldMeetingMessagesCheckBox;
		private CheckBox addNewRequestsTentativelyCheckBox;
		private CheckBox processExternalMeetingMessagesCheckBox;
		/// <summary>
		/// Wrapper whose client id the onclick script uses to find every option input in one jQuery
		/// lookup.
		/// </summary>
		private Panel calendarAttendantPanel;

		/// <summary>
		/// Implemented explicitly, so these members are reachable only through the presenter's view
		/// interface and not as public members of the control; EnsureChildControls makes the getter
		/// usable even before the page has created child controls.
		/// </summary>
		ICheckBox CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor.
			CalendarAttendantCheckBox
		{
			get { EnsureChildControls(); return calendarAttendantCheckBox; }
		}

		ICheckBox CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor.
			RemoveForwardedMeetingNotificationsCheckBox
		{
			get { EnsureChildControls(); return removeForwardedMeetingNotificationsCheckBox; }
		}

		ICheckBox CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor.
			RemoveOldMeetingMessagesCheckBox
		{
			get { EnsureChildControls(); return removeOldMeetingMessagesCheckBox; }
		}

		ICheckBox CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor.
			AddNewRequestsTentativelyCheckBox
		{
			get { EnsureChildControls(); return addNewRequestsTentativelyCheckBox; }
		}

		ICheckBox CalendarSettingsExchangeParametersEditorPresenter._ICalendarSettingsExchangeParametersEditor.
			ProcessExternalMeetingMessagesCheckBox
		{
			get { EnsureChildControls(); return processExternalMeetingMessagesCheckBox; }
		}
		
		/// <inheritdoc />
		protected override Web.Common.IPresenter CreatePresenter()
		{
			// The presenter is given this control as its view, so its calls come back to the
			// interface getters above.
			return new CalendarSettingsExchangeParametersEditorPresenter(this);
		}

		/// <inheritdoc />
		protected override void CreateChildControls()
		{
			// The base call runs first because the new panels are added to ContentPanel, which
			// belongs to the base editor.
			base.CreateChildControls();

			Panel panel = new Panel();
			ContentPanel.Controls.Add(panel);

			calendarAttendantCheckBox = new CheckBox();
			// Fixed IDs keep each check box's posted value mapped back to the same control across
			// postbacks.
			calendarAttendantCheckBox.ID = "CalendarAttendantCB";
			panel.Controls.Add(calendarAttendantCheckBox);
			calendarAttendantCheckBox.Text = ManageDirectoryStrings.EnableCalendarAttendant;
			calendarAttendantCheckBox.CssClass = "checkbox";


			// settings
			// -- settings content panel
			calendarAttendantPanel = new Panel();
			// A fixed ID gives a predictable ClientID for the script built in
			// AddAttributesToRender.
			calendarAttendantPanel.ID = "calendarAttendantPnl";
			ContentPanel.Controls.Add(calendarAttendantPanel);
			calendarAttendantPanel.CssClass = CalendarOptionsPanelCssClass;

			Panel tmp;

			// The options panel receives wrapper panels, not the check boxes themselves; the
			// client script still reaches the inputs because find searches all descendants, not
			// just direct children.
			tmp = new Panel();
			calendarAttendantPanel.Controls.Add(tmp);
			removeForwardedMeetingNotificationsCheckBox = new CheckBox();
			removeForwardedMeetingNotificationsCheckBox.ID = "RemoveForwardedMeetingNotificationsCB";
			tmp.Controls.Add(removeForwardedMeetingNotificationsCheckBox);
			removeForwardedMeetingNotificationsCheckBox.Text =
				ManageDirectoryStrings.RemoveMeetingsForwardNotificationsToTheDeletedItemsfolder;
			removeForwardedMeetingNotificationsCheckBox.CssClass = "checkbox";

			tmp = new Panel();
			calendarAttendantPanel.Controls.Add(tmp);
			removeOldMeetingMessagesCheckBox = new CheckBox();
			removeOldMeetingMessagesCheckBox.ID = "RemoveOldMeetingMessagesCB";
			tmp.Controls.Add(removeOldMeetingMessagesCheckBox);
			removeOldMeetingMessagesCheckBox.Text =
				ManageDirectoryStrings.RemoveOldMeetingRequestsAndResponses;
			removeOldMeetingMessagesCheckBox.CssClass = "checkbox";

			tmp = new Panel();
			calendarAttendantPanel.Controls.Add(tmp);
			addNewRequestsTentativelyCheckBox = new CheckBox();
			addNewRequestsTentativelyCheckBox.ID = "AddNewRequestsTentativelyCB";
			tmp.Controls.Add(addNewRequestsTentativelyCheckBox);
			addNewRequestsTentativelyCheckBox.Text =
				ManageDirectoryStrings.MarkNewMeetingRequestsAsTentative;
			addNewRequestsTentativelyCheckBox.CssClass = "checkbox";

			tmp = new Panel();
			calendarAttendantPanel.Controls.Add(tmp);
			processExternalMeetingMessagesCheckBox = new CheckBox();
			processExternalMeetingMessagesCheckBox.ID = "ProcessExternalMeetingMessagesCB";
			tmp.Controls.Add(processExternalMeetingMessagesCheckBox);
			processExternalMeetingMessagesCheckBox.Text =
				ManageDirectoryStrings.ProcessMeetingRequestsAndResponsesOriginatingOutsideTheExchangeOrg;
			processExternalMeetingMessagesCheckBox.CssClass = "checkbox";
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Guarantees the check box fields are set before AddAttributesToRender reads them,
			// even on a request where the presenter never touched the view interface.
			EnsureChildControls();
		}

		/// <inheritdoc />
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			// Appends this editor's own class after whatever classes the base editor contributes.
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		/// <inheritdoc />
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The Checked state read here has already been loaded from postback, so the
			// server-side enabled state matches what the user last chose. It is set at render
			// time, after view state is saved, so it never blocks the next postback's values.
			// Options are only disabled here, never re-enabled, so the access control
			// restrictions applied by the presenter stay in effect.
			if (!calendarAttendantCheckBox.Checked)
			{
				removeForwardedMeetingNotificationsCheckBox.Enabled = false;
				removeOldMeetingMessagesCheckBox.Enabled = false;
				addNewRequestsTentativelyCheckBox.Enabled = false;
				processExternalMeetingMessagesCheckBox.Enabled = false;
			}

			StringBuilder js = new StringBuilder();
			// Inside the onclick handler, this is the master check box input; find('input')
			// collects every input under the options panel, including inputs nested in wrapper
			// panels.
			js.AppendFormat("var jCalendAttendCheckBoxes = $('#{0}').find('input');", calendarAttendantPanel.ClientID);
			js.Append("if($(this).is(':checked')){");
			js.Append("jCalendAttendCheckBoxes.removeAttr('disabled');");
			// The parent of each input is toggled as well, so the element wrapping each input
			// carries the same disabled attribute as the input.
			js.Append("jCalendAttendCheckBoxes.parent().removeAttr('disabled');");
			js.Append("}");
			js.Append("else{");
			js.Append("jCalendAttendCheckBoxes.attr('disabled', 'disabled');");
			js.Append("jCalendAttendCheckBoxes.parent().attr('disabled', 'disabled');");
			js.Append("}");

			// Attached through InputAttributes so the handler sits on the input element itself,
			// which is why this in the script refers to the input and its checked state.
			calendarAttendantCheckBox.InputAttributes.Add("onclick", js.ToString());

			base.AddAttributesToRender(writer);
		}
	}
}

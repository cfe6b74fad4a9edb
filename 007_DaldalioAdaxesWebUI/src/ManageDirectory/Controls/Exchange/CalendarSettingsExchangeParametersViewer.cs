/*
 * Builds the read-only view of a mailbox's calendar attendant settings and appends an edit button
 * after the content. It creates two alternative panels. One carries a calendar-attendant-disabled
 * message. The other carries a title, a separator and four labeled yes/no rows for the attendant
 * options. LoadParameters hands the mail parameters straight to the presenter, which reaches the
 * panels and rows through the explicit view interface; those getters call EnsureChildControls, so
 * the presenter can use them whether or not child controls already exist.
 */
using System;
using Resources;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Control (view) of exchange calendar parameters tab.
	/// </summary>
	public class CalendarSettingsExchangeParametersViewer : ExchangeParametersViewer,
		CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer
	{
		// CSS
		private const string defaultCssClass = "calendarSettingsViewer";
		/// <summary>
		/// Applied to the panel that holds the attendant-enabled caption.
		/// </summary>
		private const string calendarEnabledTitlePanel = "calendarSettingsViewer-titlePanel";
		private const string calendarOptionsPanel = "calendarSettingsViewer-caneldarOptionsPanel";

		// members
		private DisabledParameterPanel disabledCalendarAttendantPanel;
		/// <summary>
		/// Holds everything shown when the attendant is on: the title, the separator and the
		/// options tables.
		/// </summary>
		private Panel enabledCalendarAttendantPanel;
		/// <summary>
		/// Each row shows one attendant option by name; the value it displays is set from outside
		/// this class through the view interface.
		/// </summary>
		private ExchangeBooleanPropertyRow forwardedMeetingNotificationsRow;
		private ExchangeBooleanPropertyRow removeOldMeetingMessagesRow;
		private ExchangeBooleanPropertyRow addNewRequestsTentativelyRow;
		private ExchangeBooleanPropertyRow processExternalMeetingMessagesRow;

		/// <summary>
		/// Both alternative panels are exposed, so the choice of which one shows is made outside
		/// this class.
		/// </summary>
		IPanel CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			DisabledCalendarAttendantPanel
		{
			get { EnsureChildControls(); return disabledCalendarAttendantPanel; }
		}

		IPanel CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			EnabledCalendarAttendantPanel
		{
			get { EnsureChildControls(); return enabledCalendarAttendantPanel; }
		}

		IExchangeBooleanPropertyRow CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			ForwardedMeetingNotificationsRow
		{
			get { EnsureChildControls(); return forwardedMeetingNotificationsRow; }
		}

		IExchangeBooleanPropertyRow CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			RemoveOldMeetingMessagesRow
		{
			get { EnsureChildControls(); return removeOldMeetingMessagesRow; }
		}

		IExchangeBooleanPropertyRow CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			AddNewRequestsTentativelyRow
		{
			get { EnsureChildControls(); return addNewRequestsTentativelyRow; }
		}

		IExchangeBooleanPropertyRow CalendarSettingsExchangeParametersViewerPresenter._ICalendarSettingsExchangeParametersViewer.
			ProcessExternalMeetingMessagesRow
		{
			get { EnsureChildControls(); return processExternalMeetingMessagesRow; }
		}

		/// <inheritdoc />
		protected override Web.Common.IPresenter CreatePresenter()
		{
			// Paired with LoadParameters below, which casts Presenter back to this type; that cast
			// holds because this method only ever creates this presenter type.
			return new CalendarSettingsExchangeParametersViewerPresenter(this);
		}

		/// <inheritdoc />
		protected override void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			((CalendarSettingsExchangeParametersViewerPresenter) Presenter).LoadParameters(parameters);
		}

		/// <inheritdoc />
		protected override void CreateChildControls()
		{
			// Children are added to Controls after the base viewer's own children, so the disabled
			// and enabled panels follow whatever the base creates.
			base.CreateChildControls();

			disabledCalendarAttendantPanel = new DisabledParameterPanel();
			Controls.Add(disabledCalendarAttendantPanel);
			disabledCalendarAttendantPanel.Message = ManageDirectoryStrings.CalendarAttendantDisabled;

			enabledCalendarAttendantPanel = new Panel();
			Controls.Add(enabledCalendarAttendantPanel);

			// An inner panel sits between the enabled panel and its content, so the title,
			// separator and options share one container.
			Panel panel = new Panel();
			enabledCalendarAttendantPanel.Controls.Add(panel);

			// calendar enabled title

			Panel titlePanel = new Panel();
			panel.Controls.Add(titlePanel);
			titlePanel.CssClass = calendarEnabledTitlePanel;

			Label label = new Label();
			titlePanel.Controls.Add(label);
			label.Text = ManageDirectoryStrings.CalendarAttendantEnabled;

			Panel separatorPanel = new Panel();
			panel.Controls.Add(separatorPanel);
			separatorPanel.CssClass = "separatorPanel";

			// calendar optiones
			Panel calendarOptionsPnl = new Panel();
			panel.Controls.Add(calendarOptionsPnl);
			calendarOptionsPnl.CssClass = calendarOptionsPanel;

			ExchangePropertiesTable propertiesTable;
			
			// Each option gets its own properties table holding a single row, rather than four
			// rows sharing one table.
			propertiesTable = new ExchangePropertiesTable();
			calendarOptionsPnl.Controls.Add(propertiesTable);
			forwardedMeetingNotificationsRow = new ExchangeBooleanPropertyRow();
			propertiesTable.AddRow(forwardedMeetingNotificationsRow, true);
			forwardedMeetingNotificationsRow.Name =
				ManageDirectoryStrings.RemoveMeetingsForwardNotificationsToTheDeletedItemsfolder;

			propertiesTable = new ExchangePropertiesTable();
			calendarOptionsPnl.Controls.Add(propertiesTable);
			removeOldMeetingMessagesRow = new ExchangeBooleanPropertyRow();
			propertiesTable.AddRow(removeOldMeetingMessagesRow, true);
			removeOldMeetingMessagesRow.Name =
				ManageDirectoryStrings.RemoveOldMeetingRequestsAndResponses;

			propertiesTable = new ExchangePropertiesTable();
			calendarOptionsPnl.Controls.Add(propertiesTable);
			addNewRequestsTentativelyRow = new ExchangeBooleanPropertyRow();
			propertiesTable.AddRow(addNewRequestsTentativelyRow, true);
			addNewRequestsTentativelyRow.Name =
				ManageDirectoryStrings.MarkNewMeetingRequestsAsTentative;

			propertiesTable = new ExchangePropertiesTable();
			calendarOptionsPnl.Controls.Add(propertiesTable);
			processExternalMeetingMessagesRow = new ExchangeBooleanPropertyRow();
			propertiesTable.AddRow(processExternalMeetingMessagesRow, true);
			processExternalMeetingMessagesRow.Name =
				ManageDirectoryStrings.ProcessMeetingRequestsAndResponsesOriginatingOutsideTheExchangeOrg;

			// Called after all content is added, so the edit button is the last child control.
			AddEditButton();
		}

		/// <inheritdoc />
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);

			// Appends this viewer's class after the base viewer's classes.
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}
	}	
}

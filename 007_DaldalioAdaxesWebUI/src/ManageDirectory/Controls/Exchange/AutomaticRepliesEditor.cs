/*
 * Builds a form of radio buttons, check boxes, date-time pickers and multi-line text boxes for a
 * mailbox's automatic replies, then moves values between those controls and an
 * IAdmExchangeMailboxAutoReplyConfiguration. LoadData turns the reply state and external audience
 * enums into pairs of checked flags. SaveData turns the flags back into enums, writing start and
 * end times only for the scheduled state and skipping any section whose panel is hidden. The three
 * panel visibility properties therefore decide what SaveData writes, so they must be set before it
 * runs. These properties and both data methods call EnsureChildControls first, so the fields exist
 * at any page stage.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using HtmlUtils = Daldalio.Adaxes.Web.Utils.HtmlUtils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Edits a mailbox's automatic replies (out of office): whether they are sent, optionally
	/// only within a time period, the message inside the organization and, for senders outside
	/// it, whom to reply to and with what message.
	/// </summary>
	public class AutomaticRepliesEditor : ScriptControlBase, INamingContainer, IAutomaticRepliesEditor
	{
		/// <summary>
		/// BuildCssClass appends this after the classes the base class adds.
		/// </summary>
		private const string defaultCssClass = "autoRepliesEditor";
		/// <summary>
		/// Shared by the internal and external message boxes.
		/// </summary>
		private const string messageTextBoxCssClass = "autoRepliesEditor-message";

		/// <summary>
		/// Both state buttons share the group named from the control ID plus "_State", so the
		/// browser keeps only one checked; LoadData sets both flags explicitly.
		/// </summary>
		private RadioButton disabledRadioButton;
		private RadioButton enabledRadioButton;
		/// <summary>
		/// Holds the period check box and both pickers; if it is hidden, SaveData never chooses the
		/// scheduled state.
		/// </summary>
		private Panel timePeriodPanel;
		private CheckBox timePeriodCheckBox;
		private DateTimePicker startTimePicker;
		private DateTimePicker endTimePicker;
		private Panel insideOrganizationMessagePanel;
		private TextBox internalMessageTextBox;
		private Panel outsideOrganizationMessagePanel;
		/// <summary>
		/// When unchecked, SaveData stores the NONE audience whatever the audience radio buttons
		/// say.
		/// </summary>
		private CheckBox externalRepliesCheckBox;
		/// <summary>
		/// This and allSendersRadioButton form the "_Audience" group; contacts only is saved as
		/// KNOWN.
		/// </summary>
		private RadioButton contactsOnlyRadioButton;
		private RadioButton allSendersRadioButton;
		private TextBox externalMessageTextBox;

		public bool TimePeriodPanelVisible
		{
			// Visibility is read and written on the panel itself, so it also decides what SaveData
			// writes.
			get { EnsureChildControls(); return timePeriodPanel.Visible; }
			set { EnsureChildControls(); timePeriodPanel.Visible = value; }
		}

		public bool InsideOrganizationMessagePanelVisible
		{
			get { EnsureChildControls(); return insideOrganizationMessagePanel.Visible; }
			set { EnsureChildControls(); insideOrganizationMessagePanel.Visible = value; }
		}

		public bool OutsideOrganizationMessagePanelVisible
		{
			get { EnsureChildControls(); return outsideOrganizationMessagePanel.Visible; }
			set { EnsureChildControls(); outsideOrganizationMessagePanel.Visible = value; }
		}

		/// <summary>
		/// Gets or sets the validation group the editor belongs to (its parameters editor's group).
		/// </summary>
		public string ValidationGroup
		{
			// Kept in view state so it survives postbacks; it reads as an empty string when never
			// set.
			get { return ViewStateAccessor.GetValue("ValidationGroup", string.Empty); }
			set { ViewStateAccessor.SetValue("ValidationGroup", value); }
		}

		public void LoadData(IAdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration)
		{
			if (autoReplyConfiguration == null)
			{
				throw new ArgumentNullException("autoReplyConfiguration");
			}

			EnsureChildControls();

			// Any state other than DISABLED checks the enabled button, so both ENABLED and
			// SCHEDULED load as enabled.
			ADM_EXCHANGE_OOFSTATETYPE_ENUM state = autoReplyConfiguration.AutoReplyState;
			enabledRadioButton.Checked = state != ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED;
			disabledRadioButton.Checked = !enabledRadioButton.Checked;
			// Only SCHEDULED checks the period box; for ENABLED, the pickers still receive the
			// stored times.
			timePeriodCheckBox.Checked = state == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED;
			// The as cast gives null when the value is not a DateTime, which leaves the picker
			// empty instead of throwing.
			startTimePicker.Value = autoReplyConfiguration.StartTime as DateTime?;
			endTimePicker.Value = autoReplyConfiguration.EndTime as DateTime?;

			internalMessageTextBox.Text = autoReplyConfiguration.InternalMessage;

			ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM audience = autoReplyConfiguration.ExternalAudience;
			// Example: ALL checks external replies and all senders; KNOWN checks external replies
			// and contacts only; NONE clears external replies and leaves contacts only checked,
			// because all senders is false.
			externalRepliesCheckBox.Checked = audience != ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE;
			allSendersRadioButton.Checked = audience == ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL;
			contactsOnlyRadioButton.Checked = !allSendersRadioButton.Checked;
			externalMessageTextBox.Text = autoReplyConfiguration.ExternalMessage;
		}

		public void SaveData(IAdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration)
		{
			if (autoReplyConfiguration == null)
			{
				throw new ArgumentNullException("autoReplyConfiguration");
			}

			EnsureChildControls();

			// Disabled wins over everything else; the stored start and end times are not touched.
			if (!enabledRadioButton.Checked)
			{
				autoReplyConfiguration.AutoReplyState = ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED;
			}
			else if (timePeriodPanel.Visible && timePeriodCheckBox.Checked)
			{
				// Reached only when the period panel is shown and its box is checked; a checked
				// box in a hidden panel falls through to ENABLED.
				autoReplyConfiguration.AutoReplyState = ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED;
				// Picker values are copied as they are, and only in this branch.
				autoReplyConfiguration.StartTime = startTimePicker.Value;
				autoReplyConfiguration.EndTime = endTimePicker.Value;
			}
			else
			{
				// Enabled with no time limit; the stored start and end times keep their previous
				// values.
				autoReplyConfiguration.AutoReplyState = ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED;
			}

			// A hidden section keeps the values it was loaded with.
			if (insideOrganizationMessagePanel.Visible)
			{
				autoReplyConfiguration.InternalMessage = internalMessageTextBox.Text;
			}

			if (outsideOrganizationMessagePanel.Visible)
			{
				// If external replies are off, the audience is NONE no matter which audience
				// button is checked.
				if (!externalRepliesCheckBox.Checked)
				{
					autoReplyConfiguration.ExternalAudience = ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE;
				}
				else if (allSendersRadioButton.Checked)
				{
					autoReplyConfiguration.ExternalAudience = ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL;
				}
				else
				{
					autoReplyConfiguration.ExternalAudience = ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN;
				}
				// The external message is written for every audience, NONE included.
				autoReplyConfiguration.ExternalMessage = externalMessageTextBox.Text;
			}
		}

		protected override bool IsClientSideInjectionEnabled
		{
			// Plain form controls posted back with the page; no client component.
			get { return false; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			// The editor renders as a div wrapping all child panels.
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			// Base classes are added first, then the editor's own class.
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void CreateChildControls()
		{
			// AddRadioButton wraps each button in its own panel; the group name is what ties the
			// two buttons together.
			string stateGroup = ID + "_State";
			// Add order is render order: disabled, enabled, then the period, inside and outside
			// sections.
			disabledRadioButton = AddRadioButton(this, "DisabledRBtn", stateGroup, global::Resources.ManageDirectoryStrings.AutomaticRepliesDisabled);
			enabledRadioButton = AddRadioButton(this, "EnabledRBtn", stateGroup, global::Resources.ManageDirectoryStrings.AutomaticRepliesEnabled);

			// The period check box, start picker and end picker all go inside this one panel, so
			// hiding it hides all three.
			timePeriodPanel = AddPanel(this);
			timePeriodCheckBox = new CheckBox();
			timePeriodCheckBox.ID = "TimePeriodCBox";
			// The caption joins the start and end titles with " / ".
			timePeriodCheckBox.Text = global::Resources.ManageDirectoryStrings.StartDateTitle + " / " + global::Resources.ManageDirectoryStrings.EndDateTitle;
			timePeriodPanel.Controls.Add(timePeriodCheckBox);
			startTimePicker = AddDateTimePicker(timePeriodPanel, "StartTimePicker", global::Resources.ManageDirectoryStrings.StartDateTitle);
			endTimePicker = AddDateTimePicker(timePeriodPanel, "EndTimePicker", global::Resources.ManageDirectoryStrings.EndDateTitle);

			insideOrganizationMessagePanel = AddPanel(this);
			AddLabel(insideOrganizationMessagePanel, global::Resources.ManageDirectoryStrings.InsideMyOrganization);
			internalMessageTextBox = AddMessageTextBox(insideOrganizationMessagePanel, "InternalMsgTBox");

			outsideOrganizationMessagePanel = AddPanel(this);
			externalRepliesCheckBox = new CheckBox();
			externalRepliesCheckBox.ID = "ExternalCBox";
			externalRepliesCheckBox.Text = global::Resources.ManageDirectoryStrings.OutsideOrganization;
			outsideOrganizationMessagePanel.Controls.Add(externalRepliesCheckBox);
			AddLabel(outsideOrganizationMessagePanel, global::Resources.ManageDirectoryStrings.AutoReplyTo);
			// A second, separate group, so the audience choice does not clear the state choice.
			string audienceGroup = ID + "_Audience";
			contactsOnlyRadioButton = AddRadioButton(outsideOrganizationMessagePanel, "ContactsRBtn", audienceGroup, global::Resources.ManageDirectoryStrings.SendersInContactsList);
			allSendersRadioButton = AddRadioButton(outsideOrganizationMessagePanel, "AllSendersRBtn", audienceGroup, global::Resources.ManageDirectoryStrings.AllSenders);
			externalMessageTextBox = AddMessageTextBox(outsideOrganizationMessagePanel, "ExternalMsgTBox");
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The base class runs first; the loop below then overrides each child's own Enabled
			// value.
			base.OnPreRender(e);

			// The editor follows the control's Enabled state as a whole.
			foreach (WebControl control in new WebControl[] {
				disabledRadioButton, enabledRadioButton, timePeriodCheckBox, startTimePicker, endTimePicker,
				internalMessageTextBox, externalRepliesCheckBox, contactsOnlyRadioButton, allSendersRadioButton,
				externalMessageTextBox })
			{
				// Each listed child is reset to the editor's Enabled on every pre-render, so
				// setting Enabled on a child directly does not last; the panels themselves are not
				// in the list.
				control.Enabled = Enabled;
			}
		}

		/// <summary>
		/// Appends a new empty panel to the parent and returns it for filling.
		/// </summary>
		private static Panel AddPanel(Control parent)
		{
			Panel panel = new Panel();
			parent.Controls.Add(panel);
			return panel;
		}

		/// <summary>
		/// The label gets a panel of its own and no ID.
		/// </summary>
		private static void AddLabel(Control parent, string text)
		{
			Panel panel = AddPanel(parent);
			panel.Controls.Add(new Label { Text = text });
		}

		/// <summary>
		/// Returns the button, not the wrapping panel created for it.
		/// </summary>
		private static RadioButton AddRadioButton(Control parent, string id, string groupName, string text)
		{
			Panel panel = AddPanel(parent);
			RadioButton radioButton = new RadioButton();
			radioButton.ID = id;
			radioButton.GroupName = groupName;
			radioButton.Text = text;
			panel.Controls.Add(radioButton);
			return radioButton;
		}

		/// <summary>
		/// The title label is added to the parent before the picker, so it renders just above it;
		/// the time editor is switched on.
		/// </summary>
		private static DateTimePicker AddDateTimePicker(Control parent, string id, string title)
		{
			AddLabel(parent, title);
			DateTimePicker picker = new DateTimePicker();
			picker.ID = id;
			picker.IsTimeEditorVisible = true;
			parent.Controls.Add(picker);
			return picker;
		}

		/// <summary>
		/// Unlike the other helpers, this adds the text box straight to the parent without a
		/// wrapping panel.
		/// </summary>
		private static TextBox AddMessageTextBox(Control parent, string id)
		{
			TextBox textBox = new TextBox();
			textBox.ID = id;
			textBox.TextMode = TextBoxMode.MultiLine;
			textBox.CssClass = messageTextBoxCssClass;
			parent.Controls.Add(textBox);
			return textBox;
		}
	}
}

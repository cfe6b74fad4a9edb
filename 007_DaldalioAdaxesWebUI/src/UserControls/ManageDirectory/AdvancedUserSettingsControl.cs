/*
 * Shows and edits a user's remote-session settings (startup program, session time limits,
 * reconnection, remote control, profile and home folder) and dial-in settings (remote access,
 * caller ID, callback, static IP and static routes), exposed as typed properties that read and
 * write the server controls directly. The host sets the values and the CanChange* permission
 * flags, subscribes to Save and Cancel, and reads the values back once Save fires. Each permission
 * flag enables or disables one group of controls and recomputes whether Save is usable; OnLoad
 * then further disables the controls whose section toggle is off. The three time drop-downs are
 * filled on the first request, can gain extra entries for values not in the standard list, and
 * carry their item lists across postbacks in control state. Static routes live in the nested
 * StaticRoutesPanel, which builds one StaticRoutePanel row per route and validates each row's mask
 * and destination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using BaseValidator = Daldalio.Adaxes.Web.UI.Core.BaseValidator;
using CustomValidator = Daldalio.Adaxes.Web.UI.Controls.CustomValidator;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represent a user control for managing the advanced settings for
	/// a user object.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/ManageDirectory/AdvancedUserSettingsControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.AdvancedUserSettingsControl")]
	public class AdvancedUserSettingsControl : ScriptUserControlBase
	{
		#region Fields and constants
		/// <summary>
		/// Minute values offered by the three session-time drop-downs on the first request. 0 is
		/// shown as the "never" entry and 60 * 24 = 1440 is one day. The list is ascending, and
		/// EnsureTimeValueInList relies on that order when it inserts a non-standard value between
		/// two neighbours.
		/// </summary>
		private static readonly int[] standardTimeConstInMinutes = new int[] {
			0,
			1,
			5,
			10,
			15,
			30,
			60 * 1,
			60 * 2,
			60 * 3,
			60 * 24,
			60 * 24 * 2,
		};

		/// <summary>
		/// Distinct object instances that act as keys into the Events handler list, one for Cancel
		/// and one for Save.
		/// </summary>
		private static readonly object cancelEventKey = new object();
		private static readonly object saveEventKey = new object();
		
		/// <summary>
		/// Handed to UserHeader in OnLoad, so it must be assigned before this control's load phase.
		/// </summary>
		private DirectoryObjectContext targetObjectContext;
		/// <summary>
		/// Created on first use by EnsureStaticRoutePanel; code outside that method reaches it
		/// through StaticRoutesPnl or after calling EnsureStaticRoutePanel, so it is never read
		/// while still null.
		/// </summary>
		private StaticRoutesPanel staticRoutesPnl;

		#endregion

		#region Control rail item controls

        protected PersonHeader UserHeader;

		#region Environment section

        /// <summary>
        /// Acts as the toggle for the initial program and start-in boxes: the two getters return
        /// empty text while it is unchecked, and AdjustControlsEnableState disables both boxes.
        /// </summary>
        protected CheckBox EnableStartInitialProgramCheckBox;
        protected Label ProgramFileNameLabel;
        protected TextBox ProgramFileNameTextBox;
        protected Label StartInLabel;
        protected TextBox StartInTextBox;
        protected CheckBox ConnectClientDrivesAtLogonCheckBox;
        protected CheckBox ConnectClientPrintersAtLogonCheckBox;
        protected CheckBox DefaultToMainClientPrinterCheckBox;
		
		#endregion
		#region Broken or disconnected session section

        protected DropDownList EndDisconnectedSessionDropDownList;
        protected DropDownList ActiveSessionLimitDropDownList;
        protected DropDownList IdleSessionLimitDropDownList;
        protected RadioButton DisconnectFromSessionRadioButton;
        protected RadioButton EndSessionRadioButton;
		
		#endregion
		#region Reconnection section

        protected RadioButton FromAnyClientRadioButton;
        protected RadioButton FromOriginatingClientOnlyRadioButton;
		
		#endregion
		#region Remote control section

        protected CheckBox EnableRemoteControlCheckBox;
        protected CheckBox RequireUserPermissionCheckBox;
        protected RadioButton ViewUserSessionRadioButton;
        protected RadioButton InteractWithSessionRadioButton;

		#endregion
		#region Terminal services profile section

        protected TextBox ProfilePathTextBox;
        protected RadioButton LocalHomeFolderRadioButton;
        protected TextBox LocalHomeFolderTextBox;
        protected RegExpValidator LocalHomeFolderRegxpValidator;
        protected ValidatorCalloutExtender LocalHomeFolderRegxpValidatorEx;
        protected RadioButton NetworkHomeFolderRadioButton;
        protected DropDownList DriveDropDownList;
        protected TextBox NetworkHomeFolderTextBox;
        protected RequiredValidator NetworkHomeFolderRequiredValidator;
        protected ValidatorCalloutExtender NetworkHomeFolderRequiredValidatorEx;
        protected RegExpValidator NetworkHomeFolderRegexpValidator;
        protected ValidatorCalloutExtender NetworkHomeFolderRegexpValidatorEx;
        protected CheckBox AllowLogonCheckBox;

		#region Dial-in section

		#region Remote access section

        protected RadioButton AllowAccessRadioButton;
        protected RadioButton DenyAccessRadioButton;
        protected RadioButton ControlAccessThroughRemoteAccessPolicyRadioButton;

		#endregion
		#region Caller ID section

        protected CheckBox VerifyCallerIDCheckBox;
        protected TextBox CallerIDTextBox;
        protected RequiredValidator CallerIDRequiredValidator;
        protected ValidatorCalloutExtender CallerIDRequiredValidatorExt;
		
		#endregion
		#region Callback options section

        protected RadioButton NoCallbackRadioButton;
        protected RadioButton SetByCallerRadioButton;
        protected RadioButton AlwaysCallbackToRadioButton;
        protected TextBox AlwaysCallbackToTextBox;
        protected RequiredValidator AlwaysCallbackToRequiredValidator;
        protected ValidatorCalloutExtender AlwaysCallbackToRequiredValidatorExt;

		#endregion
		#region Assign static ip address section

        protected CheckBox AssignStaticIPAddressCheckBox;
        protected TextBox StaticIPTextBox;
        protected RequiredValidator StaticIPRequiredValidator;
        protected ValidatorCalloutExtender StaticIPRequiredValidatorExt;
        protected CustomValidator StaticIPCustomValidator;
        protected ValidatorCalloutExtender StaticIPCustomValidatorEx;

        protected Label StaticRoutesLabel;
        /// <summary>
        /// Table cell that receives the StaticRoutesPanel created in code by
        /// EnsureStaticRoutePanel.
        /// </summary>
        protected HtmlTableCell StaticRoutesCell;

		#endregion

		#endregion

		#endregion

		#endregion

		#region Save & Cancel controls

        protected Button SaveBtn;
        protected Button CancelBtn;

		#endregion

		#region Properties

		/// <summary>
		/// Raised by the cancel button through OnCancel, without checking page validity.
		/// </summary>
		public event EventHandler Cancel
		{
			add { Events.AddHandler(cancelEventKey, value); }
			remove { Events.RemoveHandler(cancelEventKey, value); }
		}

		/// <summary>
		/// Raised by the save button through OnSave, but only when the page is valid.
		/// </summary>
		public event EventHandler Save
		{
			add { Events.AddHandler(saveEventKey, value); }
			remove { Events.RemoveHandler(saveEventKey, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to allow logon.
		/// </summary>
		/// <value><see langword="true"/> to allow logon; othewise, <see langword="false"/>.</value>
		public bool AllowLogon
		{
			get
			{
				return AllowLogonCheckBox.Checked;
			}
			set
			{
				AllowLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to apply configured static routes during an initiated dial-in connection.
		/// </summary>
		/// <value><see langword="true"/> to apply static routes; othewise, <see langword="false"/>.</value>
		public bool ApplyStaticRoutes
		{
			get
			{
				// Goes through StaticRoutesPnl, so reading or writing this creates the routes
				// panel if it does not exist yet.
				return StaticRoutesPnl.ApplyStaticRoutes;
			}
			set
			{
				StaticRoutesPnl.ApplyStaticRoutes = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to assing a static IP address to the target user.
		/// </summary>
		/// <value><see langword="true"/> to assign a static IP address; othewise, <see langword="false"/>.</value>
		public bool AssignStaticIPAddress
		{
			get
			{
				return AssignStaticIPAddressCheckBox.Checked;
			}
			set
			{
				AssignStaticIPAddressCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets the action which should be done in the case the connection is broken.
		/// </summary>
		/// <value>The broken connection action.</value>
		public BrokenConnectionAction BrokenConnectionAction
		{
			get
			{
				// Any state other than the disconnect radio being checked, including neither radio
				// being checked, reads as EndSession.
				return DisconnectFromSessionRadioButton.Checked
					? BrokenConnectionAction.DisconnectFromSession
					: BrokenConnectionAction.EndSession;
			}
			set
			{
				// Only EndSession selects the end-session radio; every other enum value selects
				// the disconnect radio.
				if (value == BrokenConnectionAction.EndSession)
				{
					EndSessionRadioButton.Checked = true;
				}
				else
				{
					DisconnectFromSessionRadioButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the caller of the remote access connection.
		/// </summary>
		/// <value>The caller of the remove access connection.</value>
		public string CallbackCaller
		{
			get
			{
				return AlwaysCallbackToTextBox.Text;
			}
			set
			{
				AlwaysCallbackToTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the option for callback.
		/// </summary>
		/// <value>The option for callback.</value>
		public CallbackOption CallbackOptions
		{
			get
			{
				// The radios are tested in a fixed order, and when neither of the first two is
				// checked the result is NoCallback.
				if (SetByCallerRadioButton.Checked)
				{
					return CallbackOption.SetByCaller;
				}
				if (AlwaysCallbackToRadioButton.Checked)
				{
					return CallbackOption.AlwaysCallbackTo;
				}
				return CallbackOption.NoCallback;
			}
			set
			{
				switch (value)
				{
					case CallbackOption.NoCallback:
						NoCallbackRadioButton.Checked = true;
						break;
					
					case CallbackOption.SetByCaller:
						SetByCallerRadioButton.Checked = true;
						break;

					case CallbackOption.AlwaysCallbackTo:
						AlwaysCallbackToRadioButton.Checked = true;
						// The text box follows the callback permission.
						// AdjustControlsEnableState runs later and does not recheck that
						// permission.
						AlwaysCallbackToTextBox.Enabled = CanChangeCallbackOptions;
						break;
					
					default:
						// Values outside the three named options are rejected rather than leaving
						// the previous selection in place.
						throw new ArgumentOutOfRangeException("value");
				}
			}
		}

		/// <summary>
		/// Gets or sets the caller id for the remote access connection.
		/// </summary>
		/// <value>The caller id for the remove access connection.</value>
		public string CallerId
		{
			get
			{
				return CallerIDTextBox.Text;
			}
			set
			{
				CallerIDTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change callback options.
		/// </summary>
		/// <value>Whether the user can change callback options.</value>
		public bool CanChangeCallbackOptions
		{
			get
			{
				// The no-callback radio stands for the whole group. AdjustControlsEnableState
				// never narrows this radio, so the permission reads back correctly after OnLoad.
				return NoCallbackRadioButton.Enabled;
			}
			set
			{
				// Setting true also enables the callback number box and its validator even when
				// the always-callback radio is unchecked. AdjustControlsEnableState in OnLoad
				// narrows that again, but only if the permission was set before this control's
				// load.
				NoCallbackRadioButton.Enabled = value;
				SetByCallerRadioButton.Enabled = value;
				AlwaysCallbackToRadioButton.Enabled = value;
				AlwaysCallbackToTextBox.Enabled = value;
				AlwaysCallbackToRequiredValidator.Enabled = value;

				// Save stays usable while at least one section remains editable.
				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change caller id.
		/// </summary>
		/// <value>A value indicating whether the user can change caller id.</value>
		public bool CanChangeCollerId
		{
			get
			{
				// Reads the caller ID checkbox, which AdjustControlsEnableState leaves alone, so
				// the value reflects the permission only.
				return VerifyCallerIDCheckBox.Enabled;
			}
			set
			{
				VerifyCallerIDCheckBox.Enabled = value;
				CallerIDTextBox.Enabled = value;
				CallerIDRequiredValidator.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change the environment section of the advanced user settings.
		/// </summary>
		/// <value>A value indicating whether the user can change the environment section of the advanced user settings.</value>
		public bool CanChangeEnvironmentSection
		{
			get
			{
				// Reads the initial program checkbox as the representative of the section. The
				// program and start-in boxes set below can later be narrowed by that checkbox.
				return EnableStartInitialProgramCheckBox.Enabled;
			}
			set
			{
				EnableStartInitialProgramCheckBox.Enabled = value;
				ProgramFileNameTextBox.Enabled = value;
				StartInTextBox.Enabled = value;
				ConnectClientDrivesAtLogonCheckBox.Enabled = value;
				ConnectClientPrintersAtLogonCheckBox.Enabled = value;
				DefaultToMainClientPrinterCheckBox.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change remote access permission.
		/// </summary>
		/// <value>Whether the user can change remote access permission.</value>
		public bool CanChangeRemoteAccessPermission
		{
			get
			{
				// Reads the allow-access radio; the three access radios are always switched
				// together here.
				return AllowAccessRadioButton.Enabled;
			}
			set
			{
				AllowAccessRadioButton.Enabled = value;
				DenyAccessRadioButton.Enabled = value;
				ControlAccessThroughRemoteAccessPolicyRadioButton.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change the remote control section of the advanced user settings.
		/// </summary>
		/// <value>A value indicating whether the user can change the remote control section of the advanced user settings.</value>
		public bool CanChangeRemoteControlSection
		{
			get
			{
				// Reads the enable checkbox, which is never narrowed. The permission, level and
				// require-permission controls are narrowed in OnLoad when the checkbox is
				// unchecked.
				return EnableRemoteControlCheckBox.Enabled;
			}
			set
			{
				EnableRemoteControlCheckBox.Enabled = value;
				RequireUserPermissionCheckBox.Enabled = value;
				ViewUserSessionRadioButton.Enabled = value;
				InteractWithSessionRadioButton.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change the sessions section of the advanced user settings.
		/// </summary>
		/// <value>A value indicating whether the user can change the session section of the advanced user settings.</value>
		public bool CanChangeSessionSection
		{
			get
			{
				// Reads the disconnected-session drop-down; the three drop-downs and four radios
				// of the session and reconnection groups share this single permission.
				return EndDisconnectedSessionDropDownList.Enabled;
			}
			set
			{
				EndDisconnectedSessionDropDownList.Enabled = value;
				ActiveSessionLimitDropDownList.Enabled = value;
				IdleSessionLimitDropDownList.Enabled = value;
				DisconnectFromSessionRadioButton.Enabled = value;
				EndSessionRadioButton.Enabled = value;
				FromAnyClientRadioButton.Enabled = value;
				FromOriginatingClientOnlyRadioButton.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change static ip.
		/// </summary>
		/// <value>Whether the user can change static ip.</value>
		public bool CanChangeStaticIP
		{
			get
			{
				// Reads the static IP checkbox, which is never narrowed. Setting true enables the
				// text box and both validators, which OnLoad disables again while the checkbox is
				// unchecked.
				return AssignStaticIPAddressCheckBox.Enabled;
			}
			set
			{
				AssignStaticIPAddressCheckBox.Enabled = value;
				StaticIPTextBox.Enabled = value;
				StaticIPRequiredValidator.Enabled = value;
				StaticIPCustomValidator.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change static routes.
		/// </summary>
		/// <value>Whether the user can change static routes.</value>
		public bool CanChangeStaticRoutes
		{
			get
			{
				// Routes the permission to the nested panel, whose Enabled override reads and
				// writes its own apply checkbox rather than the panel's own enabled flag.
				EnsureStaticRoutePanel();
				return staticRoutesPnl.Enabled;
			}
			set
			{
				EnsureStaticRoutePanel();
				staticRoutesPnl.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user have permission to change the terminal services profile section of the advanced user settings.
		/// </summary>
		/// <value>A value indicating whether the user can change the terminal services profile section of the advanced user settings.</value>
		public bool CanChangeTerminalServicesProfileSection
		{
			get
			{
				// Reads the profile path box as the representative of the section. The local and
				// network home folder controls set below are later narrowed by whichever radio is
				// selected.
				return ProfilePathTextBox.Enabled;
			}
			set
			{
				ProfilePathTextBox.Enabled = value;
				LocalHomeFolderRadioButton.Enabled = value;
				LocalHomeFolderTextBox.Enabled = value;
				LocalHomeFolderRegxpValidator.Enabled = value;
				NetworkHomeFolderRadioButton.Enabled = value;
				DriveDropDownList.Enabled = value;
				NetworkHomeFolderTextBox.Enabled = value;
				NetworkHomeFolderRequiredValidator.Enabled = value;
				NetworkHomeFolderRegexpValidator.Enabled = value;
				AllowLogonCheckBox.Enabled = value;

				AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to connect client drives at logon.
		/// </summary>
		/// <value>Whether to connect client drives at logon.</value>
		public bool ConnectClientDrivesAtLogon
		{
			get
			{
				return ConnectClientDrivesAtLogonCheckBox.Checked;
			}
			set
			{
				ConnectClientDrivesAtLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to connect client printers at logon.
		/// </summary>
		/// <value>Whether to connect client printers at logon.</value>
		public bool ConnectClientPrintersAtLogon
		{
			get
			{
				return ConnectClientPrintersAtLogonCheckBox.Checked;
			}
			set
			{
				ConnectClientPrintersAtLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to default to the main client printer.
		/// </summary>
		/// <value>Whether default to main client printer.</value>
		public bool DefaultToMainPrinter
		{
			get
			{
				return DefaultToMainClientPrinterCheckBox.Checked;
			}
			set
			{
				DefaultToMainClientPrinterCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets the dial in remote access qualifer.
		/// </summary>
		/// <value>The dial in remote access qualifier.</value>
		public DialInRemoteAccessQualifier DialInRemoteAccessQualifier
		{
			get
			{
				if (AllowAccessRadioButton.Checked)
				{
					return DialInRemoteAccessQualifier.AllowAccess;
				}
				if (DenyAccessRadioButton.Checked)
				{
					return DialInRemoteAccessQualifier.DenyAccess;
				}
				return DialInRemoteAccessQualifier.ControlAccessThroughRemoteAccessPolicy;
			}
			set
			{
				switch (value)
				{
					case DialInRemoteAccessQualifier.ControlAccessThroughRemoteAccessPolicy:
						ControlAccessThroughRemoteAccessPolicyRadioButton.Checked = true;
						break;

					case DialInRemoteAccessQualifier.AllowAccess:
						AllowAccessRadioButton.Checked = true;
						break;

					case DialInRemoteAccessQualifier.DenyAccess:
						DenyAccessRadioButton.Checked = true;
						break;

					default:
						throw new ArgumentOutOfRangeException("value");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value in minutes to end a session that has exceed its connection time limit.
		/// </summary>
		/// <value>The value in minutes to end a session that has exceed its connection time limit.</value>
		public int MaxConnectionTime
		{
			get
			{
				int result;
				// An empty or non-numeric selection reads as 0, the same value as the "never"
				// entry.
				return int.TryParse(ActiveSessionLimitDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)
					? result
					: 0;
			}
			set
			{
				// DropDownList throws when SelectedValue is set to a value that no item has, so
				// the value is added to the list first. Example: 45 is inserted between the 30 and
				// 60 entries, then selected.
				EnsureTimeValueInList(ActiveSessionLimitDropDownList, value);
				ActiveSessionLimitDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the value in minutes to end a session that has been disconnected for a specified time.
		/// </summary>
		/// <value>The value in minutes to end a session that has been disconnected for a specified time.</value>
		public int MaxDisconnectionTime
		{
			get
			{
				int result;
				// Same parsing as MaxConnectionTime: an unparsable selection gives 0.
				return int.TryParse(EndDisconnectedSessionDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)
					? result
					: 0;
			}
			set
			{
				// Adds a non-standard value before selecting it, as in MaxConnectionTime.
				EnsureTimeValueInList(EndDisconnectedSessionDropDownList, value);
				EndDisconnectedSessionDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the value in minutes to end a session that has exceed its idle time limit.
		/// </summary>
		/// <value>The value in minutes to end a session that has exceed its idle time limit.</value>
		public int MaxIdleTime
		{
			get
			{
				int result;
				return int.TryParse(IdleSessionLimitDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)
					? result
					: 0;
			}
			set
			{
				// Adds a non-standard value before selecting it, as in MaxConnectionTime.
				EnsureTimeValueInList(IdleSessionLimitDropDownList, value);
				IdleSessionLimitDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the action which should be done for recconection.
		/// </summary>
		/// <value>The reconnection action.</value>
		public ReconnectionAction ReconnectionAction
		{
			get
			{
				// When the any-client radio is not checked, including when neither radio is
				// checked, the result is FromOriginatingClientOnly.
				return FromAnyClientRadioButton.Checked
					? ReconnectionAction.FromAnyClient
					: ReconnectionAction.FromOriginatingClientOnly;
			}
			set
			{
				if (value == ReconnectionAction.FromOriginatingClientOnly)
				{
					FromOriginatingClientOnlyRadioButton.Checked = true;
				}
				else
				{
					FromAnyClientRadioButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote control settings.
		/// </summary>
		/// <value>The remote control settings.</value>
		public RemoteControlSettings RemoteControlSettings
		{
			get
			{
				// With remote control unchecked, the permission and level radios are ignored and a
				// settings object from the parameterless constructor is returned.
				if (!EnableRemoteControlCheckBox.Checked)
				{
					return new RemoteControlSettings();
				}

				// The interact radio maps to FullControl.
				RemoteControlLevel remoteControlLevel = ViewUserSessionRadioButton.Checked
					? RemoteControlLevel.ViewUserSession
					: RemoteControlLevel.FullControl;

				return new RemoteControlSettings(RequireUserPermissionCheckBox.Checked, remoteControlLevel);
			}
			set
			{
				// When the value is disabled, only the enable checkbox is cleared. The permission
				// checkbox and level radios keep their earlier state and stay hidden behind the
				// checkbox through AdjustControlsEnableState.
				if (value.Enabled)
				{
					EnableRemoteControlCheckBox.Checked = true;
					RequireUserPermissionCheckBox.Checked = value.RequiredUserPermission;
					// Every level other than ViewUserSession selects the interact radio.
					if (value.Level == RemoteControlLevel.ViewUserSession)
					{
						ViewUserSessionRadioButton.Checked = true;
					}
					else
					{
						InteractWithSessionRadioButton.Checked = true;
					}
				}
				else
				{
					EnableRemoteControlCheckBox.Checked = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the static ip address to assigned to the user.
		/// </summary>
		/// <value>The static ip address to assigned to the user.</value>
		public IPAddress StaticIPAddress
		{
			get
			{
				// An empty box means no static address, and text that IPAddress.Parse rejects also
				// yields null instead of an exception. StaticIPCustomValidator reports that case
				// when Save is pressed.
				if (string.IsNullOrEmpty(StaticIPTextBox.Text))
				{
					return null;
				}
				try
				{
					return IPAddress.Parse(StaticIPTextBox.Text);
				}
				catch (FormatException)
				{
					return null;
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");				
				}
				if (value.Equals(IPAddress.Any))
				{
					StaticIPTextBox.Text = string.Empty;
				}
				else
				{
					StaticIPTextBox.Text = value.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets the target <see cref="Daldalio.Adaxes.Web.Directory.DirectoryObjectContext"/>.
		/// </summary>
		/// <value>The target <see cref="Daldalio.Adaxes.Web.Directory.DirectoryObjectContext"/>.</value>
		public DirectoryObjectContext TargetObjectContext
		{
			get
			{
				return targetObjectContext;
			}
			set
			{
				targetObjectContext = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal services initial program.
		/// </summary>
		/// <value>The terminal services initial program.</value>
		public string TerminalServicesInitialProgram
		{
			get
			{
				// While the checkbox is unchecked this returns empty, even if the text box still
				// holds a program name.
				return EnableStartInitialProgramCheckBox.Checked ? ProgramFileNameTextBox.Text : string.Empty;
			}
			set
			{
				// This reads the working-directory getter, which depends on the checkbox state
				// left by earlier assignments. Example: set the working directory to "D:\w" first
				// (checkbox becomes checked), then set the program to null; the getter still
				// returns "D:\w", so the checkbox stays checked. The text is stored in either
				// case.
				if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(TerminalServicesWorkDirectory))
				{
					EnableStartInitialProgramCheckBox.Checked = false;
				}
				else
				{
					EnableStartInitialProgramCheckBox.Checked = true;
				}

				ProgramFileNameTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal services working directory.
		/// </summary>
		/// <value>The terminal services working directory.</value>
		public string TerminalServicesWorkDirectory
		{
			get
			{
				return EnableStartInitialProgramCheckBox.Checked ? StartInTextBox.Text : string.Empty;
			}
			set
			{
				// Mirrors the initial-program setter. The checkbox is cleared only when both this
				// value and the current initial-program getter are empty.
				if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(TerminalServicesInitialProgram))
				{
					EnableStartInitialProgramCheckBox.Checked = false;
				}
				else
				{
					EnableStartInitialProgramCheckBox.Checked = true;
				}

				StartInTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal services profile path.
		/// </summary>
		/// <value>The terminal services profile path.</value>
		public string TerminalServicesProfilePath
		{
			get
			{
				return ProfilePathTextBox.Text;
			}
			set
			{
				ProfilePathTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal services home directory.
		/// </summary>
		/// <value>The terminal services home directory.</value>
		public string TerminalServicesHomeDirectory
		{
			get
			{
				// Returns the text of whichever folder box the selected radio refers to; the drive
				// is read separately through TerminalServicesHomeDrive.
				if (NetworkHomeFolderRadioButton.Checked)
				{
					return NetworkHomeFolderTextBox.Text;
				}

				return LocalHomeFolderTextBox.Text;
			}
			set
			{
				// Null selects local mode and leaves both text boxes untouched. A value that
				// begins with two backslashes (a UNC path such as \\server\share) selects network
				// mode. Anything else, including the empty string, is treated as a local folder.
				if (value == null)
				{
					LocalHomeFolderRadioButton.Checked = true;
				}
				else if (value.StartsWith("\\\\"))
				{
					NetworkHomeFolderRadioButton.Checked = true;
					NetworkHomeFolderTextBox.Text = value;

					// Falls back to the last drive entry when no drive is selected yet.
					if (DriveDropDownList.SelectedIndex == -1)
					{
						DriveDropDownList.SelectedIndex = DriveDropDownList.Items.Count - 1;
					}
				}
				else
				{
					LocalHomeFolderRadioButton.Checked = true;
					LocalHomeFolderTextBox.Text = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the terminal services home drive.
		/// </summary>
		/// <value>The terminal service home drive.</value>
		public string TerminalServicesHomeDrive
		{
			get
			{
				// The drive only has meaning for a network home folder; in local mode the result
				// is empty.
				if (NetworkHomeFolderRadioButton.Checked)
				{
					return DriveDropDownList.SelectedValue;
				}

				return string.Empty;
			}
			set
			{
				// Null or empty selects the last item, which is the Z: entry appended by
				// PopulateDriveDropDownList.
				if (string.IsNullOrEmpty(value))
				{
					DriveDropDownList.SelectedIndex = DriveDropDownList.Items.Count - 1;
				}
				else
				{
					// A drive string that matches no item makes DropDownList throw.
					DriveDropDownList.SelectedValue = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating wheter to verify caller id.
		/// </summary>
		/// <value>A value indicating whether to verify caller id.</value>
		public bool VerifyCallerId
		{
			get
			{
				return VerifyCallerIDCheckBox.Checked;
			}
			set
			{
				VerifyCallerIDCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Every use of the routes panel inside this class goes through here, so the panel is
		/// created before any access.
		/// </summary>
		private StaticRoutesPanel StaticRoutesPnl
		{
			get
			{
				EnsureStaticRoutePanel();
				return staticRoutesPnl;
			}
		}

		#endregion

		#region Interface methods

		/// <summary>
		/// Only the header's properties are requested; the settings shown below are loaded and
		/// saved by the host through the public properties.
		/// </summary>
		public void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			if (propertiesToLoad == null)
			{
				throw new ArgumentNullException("propertiesToLoad");
			}

			UserHeader.AddPropertiesToLoad(propertiesToLoad);
		}

		/// <summary>
		/// Rows whose destination, mask or metric cannot be parsed are left out of the result
		/// instead of raising an error.
		/// </summary>
		public ICollection<StaticRouteInfo> GetStaticRoutes()
		{
			return StaticRoutesPnl.GetStaticRoutes();
		}

		public void SetStaticRoutes(ICollection<StaticRouteInfo> staticRoutes)
		{
			// Replaces every existing row; see StaticRoutesPanel.SetStaticRoutes for the
			// empty-collection case.
			StaticRoutesPnl.SetStaticRoutes(staticRoutes);
		}

		#endregion

		#region Overriden methods

		/// <summary>
		/// Handlers are attached on every request because event wiring does not survive a postback.
		/// The time lists are filled here only on the first request; on postbacks LoadControlState
		/// rebuilds them from saved minutes, so custom values added by EnsureTimeValueInList are
		/// kept. The drive list is refilled on every request.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			StaticIPCustomValidator.ServerValidate += new ServerValidateEventHandler(IpValidator_ServerValidate);
			CancelBtn.Click += new EventHandler(CancelBtn_Click);
			SaveBtn.Click += new EventHandler(SaveBtn_Click);


			if (!Page.IsPostBack)
			{
				PopulateTimeDropDownList(EndDisconnectedSessionDropDownList, standardTimeConstInMinutes);
				PopulateTimeDropDownList(ActiveSessionLimitDropDownList, standardTimeConstInMinutes);
				PopulateTimeDropDownList(IdleSessionLimitDropDownList, standardTimeConstInMinutes);
			}

			PopulateDriveDropDownList();

			// Creating the routes panel during init puts it in the control tree early enough for
			// its client state and posted row values to be loaded.
			EnsureStaticRoutePanel();

			// Without this registration, SaveControlState and LoadControlState are not called and
			// the time lists would be empty after a postback.
			Page.RegisterRequiresControlState(this);
		}

		protected override void LoadControlState(object savedState)
		{
			// No saved state means nothing to restore, and the lists stay as OnInit left them.
			if (savedState == null)
			{
				return;
			}

			// The array layout must match SaveControlState: slot 0 holds the base state, and slots
			// 1 to 3 hold int arrays for the disconnected-session, active-session and idle
			// drop-downs, in that order. Item texts are rebuilt from the minutes rather than
			// stored.
			object[] state = (object[])savedState;
			base.LoadControlState(state[0]);
			PopulateTimeDropDownList(EndDisconnectedSessionDropDownList, (int[])state[1]);
			PopulateTimeDropDownList(ActiveSessionLimitDropDownList, (int[])state[2]);
			PopulateTimeDropDownList(IdleSessionLimitDropDownList, (int[])state[3]);
		}

		protected virtual void OnCancel(EventArgs e)
		{
			EventHandler handler = Events[cancelEventKey] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The header gets the target context here, so TargetObjectContext must be set before
			// this control's load phase.
			UserHeader.TargetObjectContext = TargetObjectContext;
			UserHeader.AdvancedLinkVisible = false;

			// Runs after the checkboxes and radios have been restored from the postback, so the
			// narrowing uses the user's current selections.
			AdjustControlsEnableState();
		}

		protected virtual void OnSave(EventArgs e)
		{
			EventHandler handler = Events[saveEventKey] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override object SaveControlState()
		{
			// Saves only the list values, as int arrays; the selected item is restored by the
			// drop-downs themselves.
			object[] state = new object[4];
			state[0] = base.SaveControlState();
			state[1] = GetDropDownListItems(EndDisconnectedSessionDropDownList);
			state[2] = GetDropDownListItems(ActiveSessionLimitDropDownList);
			state[3] = GetDropDownListItems(IdleSessionLimitDropDownList);
			return state;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Each dependent control stays enabled only if it was already enabled (by its section
		/// permission) and its section toggle is on. This method can only disable controls, never
		/// enable them. Example: with CanChangeStaticIP true and the static IP checkbox unchecked,
		/// the IP box and both its validators end up disabled, so an empty box does not fail
		/// validation on Save.
		/// </summary>
		private void AdjustControlsEnableState()
		{
			ProgramFileNameTextBox.Enabled = ProgramFileNameTextBox.Enabled && EnableStartInitialProgramCheckBox.Checked;
			StartInTextBox.Enabled = StartInTextBox.Enabled && EnableStartInitialProgramCheckBox.Checked;

			RequireUserPermissionCheckBox.Enabled = RequireUserPermissionCheckBox.Enabled && EnableRemoteControlCheckBox.Checked;
			ViewUserSessionRadioButton.Enabled = ViewUserSessionRadioButton.Enabled && EnableRemoteControlCheckBox.Checked;
			InteractWithSessionRadioButton.Enabled = InteractWithSessionRadioButton.Enabled && EnableRemoteControlCheckBox.Checked;

			LocalHomeFolderTextBox.Enabled = LocalHomeFolderTextBox.Enabled && LocalHomeFolderRadioButton.Checked;
			LocalHomeFolderRegxpValidator.Enabled = LocalHomeFolderRegxpValidator.Enabled && LocalHomeFolderRadioButton.Checked;
			
			DriveDropDownList.Enabled = DriveDropDownList.Enabled && NetworkHomeFolderRadioButton.Checked;
			NetworkHomeFolderTextBox.Enabled = NetworkHomeFolderTextBox.Enabled && NetworkHomeFolderRadioButton.Checked;
			NetworkHomeFolderRequiredValidator.Enabled = NetworkHomeFolderRequiredValidator.Enabled && NetworkHomeFolderRadioButton.Checked;
			NetworkHomeFolderRegexpValidator.Enabled = NetworkHomeFolderRegexpValidator.Enabled && NetworkHomeFolderRadioButton.Checked;

			CallerIDTextBox.Enabled = CallerIDTextBox.Enabled && VerifyCallerIDCheckBox.Checked;
			CallerIDRequiredValidator.Enabled = CallerIDRequiredValidator.Enabled && VerifyCallerIDCheckBox.Checked;

			AlwaysCallbackToTextBox.Enabled = AlwaysCallbackToTextBox.Enabled && AlwaysCallbackToRadioButton.Checked;
			AlwaysCallbackToRequiredValidator.Enabled = AlwaysCallbackToRequiredValidator.Enabled && AlwaysCallbackToRadioButton.Checked;

			StaticIPTextBox.Enabled = StaticIPTextBox.Enabled && AssignStaticIPAddressCheckBox.Checked;
			StaticIPRequiredValidator.Enabled = StaticIPRequiredValidator.Enabled && AssignStaticIPAddressCheckBox.Checked;
			StaticIPCustomValidator.Enabled = StaticIPCustomValidator.Enabled && AssignStaticIPAddressCheckBox.Checked;
		}

		private void AdjustSaveButtonEnabledState()
		{
			// Each CanChange* getter reads a control that AdjustControlsEnableState never narrows,
			// so this reflects the permissions alone, not the current section toggles.
			SaveBtn.Enabled =
				CanChangeCallbackOptions ||
				CanChangeCollerId ||
				CanChangeEnvironmentSection ||
				CanChangeRemoteAccessPermission ||
				CanChangeRemoteControlSection ||
				CanChangeSessionSection ||
				CanChangeStaticIP ||
				CanChangeStaticRoutes ||
				CanChangeTerminalServicesProfileSection;
		}

		/// <summary>
		/// Turns a minute count into a readable label of up to three parts: days, hours and
		/// minutes, separated by spaces and with zero parts omitted. Example: 90 gives m = 30, h =
		/// 1, d = 0, so an hour part followed by a minute part. 1500 gives d = 1, h = 1, m = 0, so
		/// a day part then an hour part. 0 gives the "never" string.
		/// </summary>
		private static string BuildTimeListItemText(int timeMinutes)
		{
			if (timeMinutes == 0)
			{
				return Strings.Never;
			}
			
			// The hour part is taken from the total hours modulo 24, because whole days are
			// counted separately in d (1440 minutes per day).
			int m = timeMinutes%60;
			int totalHours = timeMinutes/60;
			int h = totalHours%24;
			int d = timeMinutes/1440;
			StringBuilder strb = new StringBuilder();
			if (d != 0)
			{
				string days = BuildTimePartDescription(d, Strings.DayTemplate, Strings.DaysTemplate);
				strb.Append(days);
			}
			if (h != 0)
			{
				string hours = BuildTimePartDescription(h, Strings.HourTemplate, Strings.HoursTemplate);
				if (strb.Length != 0)
				{
					strb.Append(" ");
				}
				strb.Append(hours);
			}
			if (m != 0)
			{
				string mins = BuildTimePartDescription(m, Strings.MinuteTemplate, Strings.MinutesTemplate);
				if (strb.Length != 0)
				{
					strb.Append(" ");
				}
				strb.Append(mins);
			}

			return strb.ToString();
		}

		private static string BuildTimePartDescription(int timePart, string singleTimePartTemplate, string pluralTimePartTemplate)
		{
			// Callers only pass non-zero parts; the empty result covers a direct call with zero.
			if (timePart == 0)
			{
				return string.Empty;
			}
			// A count of exactly 1 uses the singular template; all other counts use the plural
			// one. The number is passed as the only format argument, with invariant culture.
			string template = timePart == 1 ? singleTimePartTemplate : pluralTimePartTemplate;
			return string.Format(CultureInfo.InvariantCulture, template, timePart);
		}

		/// <summary>
		/// The item value is the invariant-culture minute count, which the Max*Time getters and
		/// GetDropDownListItems parse back.
		/// </summary>
		private static ListItem CreateTimeListItem(int minutes)
		{
			string listItemText = BuildTimeListItemText(minutes);
			return new ListItem(listItemText, minutes.ToString(CultureInfo.InvariantCulture));
		}

		private void EnsureStaticRoutePanel()
		{
			// The null check ensures the panel is created and added to the cell only once per
			// control instance.
			if (staticRoutesPnl == null)
			{
				staticRoutesPnl = new StaticRoutesPanel();
				staticRoutesPnl.CssClass = "clear";
				StaticRoutesCell.Controls.Add(staticRoutesPnl);
			}
		}

		/// <summary>
		/// Each item value must be an integer string, because neighbours are parsed to find the
		/// gap. The scan starts at the second item, so the first ("never") entry is never compared.
		/// Example: with the standard list, 45 falls between the 30 and 60 entries and is inserted
		/// just before 60. 5000 fits no gap and is appended after the last item.
		/// </summary>
		private static void EnsureTimeValueInList(DropDownList control, int newValue)
		{
			// Add the new value in the case when its value is different with existing ones
			string listItemValue = newValue.ToString(CultureInfo.InvariantCulture);
			ListItem existingNewValue = control.Items.FindByValue(listItemValue);
			if (existingNewValue == null)
			{
				// Insert at the appropriate position
				string listItemText = BuildTimeListItemText(newValue);

				int index = control.Items.Count;//append by default

				for (int i = 1; i < control.Items.Count - 1; i++)
				{
					int currItemVal = int.Parse(control.Items[i].Value, CultureInfo.InvariantCulture);
					int nextItemVal = int.Parse(control.Items[i + 1].Value, CultureInfo.InvariantCulture);
					if (currItemVal < newValue && newValue < nextItemVal)
					{
						index = i + 1;
						break;
					}
				}
				control.Items.Insert(index, new ListItem(listItemText, listItemValue));
			}
		}

		/// <summary>
		/// Converts the list values to an int array for control state. An item whose value is not
		/// an integer string would throw here.
		/// </summary>
		private static object GetDropDownListItems(DropDownList control)
		{
			List<int> result = new List<int>();

			foreach (ListItem item in control.Items)
			{
				int itemValue = int.Parse(item.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
				result.Add(itemValue);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Adds the entries C: through Z: (24 drives), each with the same text and value.
		/// </summary>
		private void PopulateDriveDropDownList()
		{
			for (char ch = 'C'; ch <= 'Z'; ch++)
			{
				string drive = ch + ":";
				DriveDropDownList.Items.Add(new ListItem(drive, drive));
			}
		}

		/// <summary>
		/// Appends to whatever items the list already holds; callers rely on OnInit (first request)
		/// or LoadControlState (postback) running alone for each list.
		/// </summary>
		private static void PopulateTimeDropDownList(DropDownList control, int[] itemsValue)
		{
			foreach (int time in itemsValue)
			{
				control.Items.Add(CreateTimeListItem(time));
			}
		}

		/// <summary>
		/// Static so that both the user's static IP validator and each route row's destination
		/// validator share it. Any text that IPAddress.Parse accepts counts as valid.
		/// </summary>
		private static void IpValidator_ServerValidate(object source, ServerValidateEventArgs args)
		{
			try
			{
				IPAddress.Parse(args.Value);
				args.IsValid = true;
			}
			catch (FormatException)
			{
				args.IsValid = false;
			}
		}

		private void CancelBtn_Click(object sender, EventArgs e)
		{
			OnCancel(e);
		}

		private void SaveBtn_Click(object sender, EventArgs e)
		{
			// Validators disabled by the permission flags or by AdjustControlsEnableState do not
			// take part, so unused sections cannot block Save.
			if (Page.IsValid)
			{
				OnSave(e);
			}
		}
		#endregion

		/// <summary>
		/// Renders the "apply static routes" checkbox, a header row, a container of
		/// StaticRoutePanel rows and an add link, and is paired with a client component. The row
		/// count survives postbacks through client state, and posted text reaches rows whose IDs
		/// match the earlier render.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.StaticRoutesPanelControl")]
		private class StaticRoutesPanel : ScriptControlBase
		{
			/// <summary>
			/// Cached after the first successful walk up the parent chain.
			/// </summary>
			private AdvancedUserSettingsControl advancedUserSettingsControl;

			private CheckBox enableCheckBox;
			private Panel staticRoutesPanel;

			private HyperLink addLink;

			public StaticRoutesPanel()
			{
				// Client state is enabled here; on postback LoadClientState rebuilds the rows from
				// that state.
				EnabledClientState = true;
			}

			public bool ApplyStaticRoutes
			{
				get
				{
					EnsureChildControls();
					return enableCheckBox.Checked;
				}
				set
				{
					EnsureChildControls();
					enableCheckBox.Checked = value;
					// Rows and the add link follow the new checkbox value at once, unless the
					// routes permission is off.
					AdjustStaticRoutePanelsEnabledState();
				}
			}

			/// <summary>
			/// Stands for the routes permission. It reads and writes the apply checkbox's Enabled
			/// flag and never changes the panel's own base Enabled flag.
			/// </summary>
			public override bool Enabled
			{
				get
				{
					EnsureChildControls();
					return enableCheckBox.Enabled;
				}
				set
				{
					EnsureChildControls();
					enableCheckBox.Enabled = value;
					// Rows and the add link are usable only when the permission is on and the
					// apply checkbox is checked. Otherwise the add link is hidden with
					// display:none instead of being removed, so client script can still find it.
					bool actualRoutesPanelEnabled = value && enableCheckBox.Checked;
					foreach (StaticRoutePanel staticRoutePanel in staticRoutesPanel.Controls)
					{
						staticRoutePanel.Enabled = actualRoutesPanelEnabled;
					}
					addLink.Style[HtmlTextWriterStyle.Display] = actualRoutesPanelEnabled ? string.Empty : "none";
				}
			}

			protected override HtmlTextWriterTag TagKey
			{
				get { return HtmlTextWriterTag.Div; }
			}

			/// <summary>
			/// Used for local resource strings. It throws if this panel is not inside an
			/// AdvancedUserSettingsControl, so child creation must happen only after
			/// EnsureStaticRoutePanel has added the panel to the tree.
			/// </summary>
			private AdvancedUserSettingsControl AdvancedUserSettingsControl
			{
				get
				{
					if (advancedUserSettingsControl == null)
					{
						for (Control c = Parent; c != null; c = c.Parent)
						{
							advancedUserSettingsControl = c as AdvancedUserSettingsControl;
							if (advancedUserSettingsControl != null)
							{
								break;
							}
						}
						if (advancedUserSettingsControl == null)
						{
							throw new InvalidOperationException();
						}
					}
					return advancedUserSettingsControl;
				}
			}

			public ICollection<StaticRouteInfo> GetStaticRoutes()
			{
				EnsureChildControls();

				// Rows whose text IPAddress.Parse or int.Parse rejects (blank rows, bad addresses,
				// or a metric too large for an int) are skipped silently. The caller gets a
				// read-only list.
				List<StaticRouteInfo> result = new List<StaticRouteInfo>();
				foreach (StaticRoutePanel staticRoutePanel in staticRoutesPanel.Controls)
				{
					try
					{
						result.Add(staticRoutePanel.Value);
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					}
				}

				return result.AsReadOnly();
			}

			public void SetStaticRoutes(ICollection<StaticRouteInfo> value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				EnsureChildControls();
				// Rows are rebuilt from scratch, getting IDs SRPanel0 to SRPanelN-1 in enumeration
				// order.
				staticRoutesPanel.Controls.Clear();

				// An empty collection clears the apply checkbox but still leaves one blank row, so
				// the UI always shows at least one row.
				if (value.Count == 0)
				{
					enableCheckBox.Checked = false;
					AddStaticRoutePanel(null, 0);
				}
				else
				{
					enableCheckBox.Checked = true;

					int i = 0;
					foreach (StaticRouteInfo staticRouteInfo in value)
					{
						AddStaticRoutePanel(staticRouteInfo, i++);
					}
				}
			}

			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}

				base.BuildScriptDescriptor(descriptor);
				// Passes the checkbox state to the client component so the browser starts out
				// matching the server.
				descriptor.AddProperty("initEnableCheckBoxChecked", enableCheckBox.Checked);
			}

			protected override void CreateChildControls()
			{
				Panel outerPnl = new Panel();
				Controls.Add(outerPnl);

				enableCheckBox = new CheckBox();
				enableCheckBox.Text = (string)AdvancedUserSettingsControl.GetLocalResourceObject("ApplyStaticRoutes");
				enableCheckBox.CssClass = "checkbox";
				outerPnl.Controls.Add(enableCheckBox);

				Panel containerPnl = new Panel();
				containerPnl.CssClass = "staticRoutesContainer";
				Controls.Add(containerPnl);

				Panel headerPnl = new Panel();
				headerPnl.CssClass = "column span-10 last margin-top-05";
				containerPnl.Controls.Add(headerPnl);

				Panel destinationHeaderPnl = new Panel();
				headerPnl.Controls.Add(destinationHeaderPnl);
				destinationHeaderPnl.CssClass = "column span-3";
				destinationHeaderPnl.Controls.Add(new LiteralControl((string)AdvancedUserSettingsControl.GetLocalResourceObject("Destination")));

				Panel maskHeaderPnl = new Panel();
				headerPnl.Controls.Add(maskHeaderPnl);
				maskHeaderPnl.CssClass = "column span-3";
				maskHeaderPnl.Controls.Add(new LiteralControl((string)AdvancedUserSettingsControl.GetLocalResourceObject("NetworkMask")));

				Panel metricHeaderPnl = new Panel();
				headerPnl.Controls.Add(metricHeaderPnl);
				metricHeaderPnl.CssClass = "column span-2";
				metricHeaderPnl.Controls.Add(new LiteralControl((string)AdvancedUserSettingsControl.GetLocalResourceObject("Metric")));

				Panel removeHeaderPnl = new Panel();
				headerPnl.Controls.Add(removeHeaderPnl);
				removeHeaderPnl.CssClass = "column span-2 last";

				staticRoutesPanel = new Panel();
				staticRoutesPanel.CssClass = "column span-10 last";
				containerPnl.Controls.Add(staticRoutesPanel);

				// Starts with one blank row at index 0. On postback, LoadClientState and
				// SetStaticRoutes clear the rows and add their own.
				AddStaticRoutePanel(null, 0);

				Panel addPnl = new Panel();
				addPnl.CssClass = "column span-8 align-right";
				containerPnl.Controls.Add(addPnl);

				addPnl.Controls.Add(new LiteralControl("&nbsp;"));

				addLink = new HyperLink();
				addLink.NavigateUrl = "javascript:{}";
				addLink.Text = Strings.Add;
				// Hidden initially; the Enabled setter and AdjustStaticRoutePanelsEnabledState
				// show it once routes are permitted and the apply checkbox is checked.
				addLink.Style[HtmlTextWriterStyle.Display] = "none";
				addPnl.Controls.Add(addLink);
			}

			/// <summary>
			/// Expects a JSON array of row indices and recreates one blank row per index with ID
			/// SRPanel&lt;index&gt;, so posted text binds to the rows rendered earlier. Example:
			/// "[0,2,5]" gives rows SRPanel0, SRPanel2 and SRPanel5. Entries that are not boxed
			/// ints fail the cast and are skipped, and malformed JSON is ignored. If no row was
			/// created, one blank row 0 is added.
			/// </summary>
			protected override void LoadClientState(string source)
			{
				EnsureChildControls();
				staticRoutesPanel.Controls.Clear();

				int count = 0;
				if (!string.IsNullOrEmpty(source))
				{
					try
					{
						JavaScriptSerializer js = new JavaScriptSerializer();
						ArrayList indicies  = js.Deserialize<ArrayList>(source);
						for (int i = 0; i < indicies.Count; i++)
						{
							try
							{
								int index = (int)indicies[i];
								AddStaticRoutePanel(null, index);
								count++;
							}
							catch (InvalidCastException)
							{
							}
							catch (KeyNotFoundException)
							{
							}
							catch (FormatException)
							{
							}
						}
					}
					catch (ArgumentException)
					{
					}
					catch (InvalidOperationException)
					{
					}
				}
				if (count == 0)
				{
					AddStaticRoutePanel(null, 0);
				}
			}

			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);

				// On postback the apply checkbox has already received its posted value by OnLoad,
				// so row enablement is recomputed from the user's choice.
				if (Page.IsPostBack)
				{
					AdjustStaticRoutePanelsEnabledState();
				}
			}

			private void AddStaticRoutePanel(StaticRouteInfo staticRouteInfo, int index)
			{
				// The outer control is passed in so the row can read local resources without
				// walking the tree itself.
				StaticRoutePanel p = new StaticRoutePanel(AdvancedUserSettingsControl);
				// The index-based ID must match the one rendered earlier for the row's posted
				// values and client state to line up.
				p.ID = "SRPanel" + index.ToString(CultureInfo.InvariantCulture);
				if (staticRouteInfo != null)
				{
					p.Value = staticRouteInfo;
				}
				// Rows are created enabled only when both the routes permission and the apply
				// checkbox allow it.
				p.Enabled = Enabled && enableCheckBox.Checked;
				staticRoutesPanel.Controls.Add(p);
			}

			private void AdjustStaticRoutePanelsEnabledState()
			{
				EnsureChildControls();
				// With the permission off, the Enabled setter has already disabled the rows and
				// hidden the add link, so nothing is changed here.
				if (!Enabled)
				{
					return;
				}
				foreach (StaticRoutePanel staticRoutePanel in staticRoutesPanel.Controls)
				{
					staticRoutePanel.Enabled = enableCheckBox.Checked;
				}
				addLink.Style[HtmlTextWriterStyle.Display] = enableCheckBox.Checked ? string.Empty : "none";
			}
		}

		/// <summary>
		/// One route row: destination, mask and metric inputs with their validators, plus a remove
		/// link. It is a naming container, so each row's fixed child IDs stay unique on the page.
		/// </summary>
		[ValidationProperty("Value")]
		private class StaticRoutePanel : Panel, INamingContainer
		{
			/// <summary>
			/// Supplies local resource strings when the row builds its child controls.
			/// </summary>
			private readonly AdvancedUserSettingsControl advancedUserSettingsControl;

			private TextBox destinationTextBox;
			private RequiredValidator destinationRequiredValidator;
			private CustomValidator destinationIPValidator;
			private DestinationValidator destinationCustomValidator;
			private TextBox maskTextBox;
			private RequiredValidator maskRequiredValidator;
			private CustomValidator maskCustomValidator;
			private TextBox metricTextBox;
			private RequiredValidator metricRequiredValidator;
			private RegExpValidator metricRegExpValidator;
			private HyperLink removeLink;

			public StaticRoutePanel(AdvancedUserSettingsControl advancedUserSettingsControl)
			{
				this.advancedUserSettingsControl = advancedUserSettingsControl;
			}

			public override bool Enabled
			{
				get
				{
					// Reads the destination box without creating child controls, so it relies on
					// OnInit or a setter having already done so.
					return destinationTextBox.Enabled;
				}
				set
				{
					// Inputs and validators are switched together, so a disabled row is not
					// validated. The remove link is shown or hidden to match.
					EnsureChildControls();
					destinationTextBox.Enabled = value;
					destinationRequiredValidator.Enabled = value;
					destinationIPValidator.Enabled = value;
					destinationCustomValidator.Enabled = value;
					maskTextBox.Enabled = value;
					maskRequiredValidator.Enabled = value;
					maskCustomValidator.Enabled = value;
					metricTextBox.Enabled = value;
					metricRequiredValidator.Enabled = value;
					metricRegExpValidator.Enabled = value;
					RemoveLinkVisible = value;
				}
			}

			public bool RemoveLinkVisible
			{
				set
				{
					EnsureChildControls();
					removeLink.Style[HtmlTextWriterStyle.Display] = value ? string.Empty : "none";
				}
			}

			public StaticRouteInfo Value
			{
				get
				{
					// Throws FormatException or OverflowException for bad text; GetStaticRoutes
					// catches both and drops the row.
					EnsureChildControls();
					StaticRouteInfo staticRouteInfo = new StaticRouteInfo();
					staticRouteInfo.Destination = IPAddress.Parse(destinationTextBox.Text);
					staticRouteInfo.Mask = IPAddress.Parse(maskTextBox.Text);
					staticRouteInfo.Metric = int.Parse(metricTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture);
					return staticRouteInfo;
				}
				set
				{
					EnsureChildControls();
					// A null destination or mask leaves that box as it was, while the metric is
					// always written.
					if (value.Destination != null)
					{
						destinationTextBox.Text = value.Destination.ToString();
					}
					if (value.Mask != null)
					{
						maskTextBox.Text = value.Mask.ToString();
					}
					metricTextBox.Text = value.Metric.ToString(CultureInfo.InvariantCulture);
				}
			}

			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				// While the row's own attributes render, Enabled is forced to true, which also
				// runs the setter over all children. The finally block restores false even if
				// rendering throws, leaving the inputs disabled and the remove link hidden again.
				bool disabled = !Enabled;
				if (disabled)
				{
					Enabled = true;
				}
				try
				{
					base.AddAttributesToRender(writer);
				}
				finally
				{
					if (disabled)
					{
						Enabled = false;
					}
				}
			}

			protected override void CreateChildControls()
			{
				// Controls are added in column order: destination, mask, metric, then the remove
				// column. All validators use the "AdvSettings" validation group and render no
				// inline text; callout extenders show their messages.
				CssClass = "column span-10 last margin-top-05";

				Panel destinationPnl = new Panel();
				Controls.Add(destinationPnl);
				destinationPnl.CssClass = "column span-3";

				destinationTextBox = new TextBox();
				destinationTextBox.ID = "DestinationTextBox";
				destinationTextBox.CssClass = "textBox";
				destinationTextBox.Width = new Unit(100, UnitType.Pixel);
				destinationPnl.Controls.Add(destinationTextBox);

				destinationRequiredValidator = new RequiredValidator();
				destinationRequiredValidator.ID = "DestinationRVal";
				destinationRequiredValidator.ControlToValidate = destinationTextBox.ID;
				destinationRequiredValidator.ErrorMessage = ClientStrings.UnspecifiedValue;
				destinationRequiredValidator.Display = ValidatorDisplay.None;
				destinationRequiredValidator.SetFocusOnError = true;
				destinationRequiredValidator.ValidationGroup = "AdvSettings";
				destinationPnl.Controls.Add(destinationRequiredValidator);

				ValidatorCalloutExtender destinationRValEx = new ValidatorCalloutExtender();
				destinationRValEx.ID = "DestinationRValEx";
				destinationRValEx.TargetControlID = destinationRequiredValidator.ID;
				destinationRValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterDestination");
				destinationPnl.Controls.Add(destinationRValEx);

				destinationIPValidator = new CustomValidator();
				destinationIPValidator.ID = "DestinationIPValidator";
				destinationIPValidator.ControlToValidate = destinationTextBox.ID;
				destinationIPValidator.ErrorMessage = (string)advancedUserSettingsControl.GetLocalResourceObject("InvalidAddress");
				destinationIPValidator.Display = ValidatorDisplay.None;
				destinationIPValidator.SetFocusOnError = true;
				destinationIPValidator.ClientValidationFunction = "Daldalio.Adaxes.CustomValidator._validateIPAddress";
				// Reuses the outer class's static IP check for the server-side test.
				destinationIPValidator.ServerValidate += new ServerValidateEventHandler(AdvancedUserSettingsControl.IpValidator_ServerValidate);
				destinationIPValidator.ValidationGroup = "AdvSettings";
				destinationPnl.Controls.Add(destinationIPValidator);

				destinationRValEx = new ValidatorCalloutExtender();
				destinationRValEx.ID = "DestinationIPValidatorEx";
				destinationRValEx.TargetControlID = destinationIPValidator.ID;
				destinationRValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterValidIPAddress");
				destinationPnl.Controls.Add(destinationRValEx);

				Panel maskPnl = new Panel();
				maskPnl.CssClass = "column span-3";
				Controls.Add(maskPnl);

				maskTextBox = new TextBox();
				maskTextBox.ID = "MaskTextBox";
				maskTextBox.CssClass = "textBox";
				maskTextBox.Width = new Unit(100, UnitType.Pixel);
				maskPnl.Controls.Add(maskTextBox);

				maskRequiredValidator = new RequiredValidator();
				maskRequiredValidator.ID = "MaskRVal";
				maskRequiredValidator.ControlToValidate = maskTextBox.ID;
				maskRequiredValidator.ErrorMessage = Strings.UnspecifiedValue;
				maskRequiredValidator.Display = ValidatorDisplay.None;
				maskRequiredValidator.SetFocusOnError = true;
				maskRequiredValidator.ValidationGroup = "AdvSettings";
				maskPnl.Controls.Add(maskRequiredValidator);

				ValidatorCalloutExtender maskRValEx = new ValidatorCalloutExtender();
				maskRValEx.ID = "MaskRValEx";
				maskRValEx.TargetControlID = maskRequiredValidator.ID;
				maskRValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterMask");
				maskPnl.Controls.Add(maskRValEx);

				maskCustomValidator = new CustomValidator();
				maskCustomValidator.ID = "MaskCVal";
				maskCustomValidator.ControlToValidate = maskTextBox.ID;
				maskCustomValidator.ErrorMessage = (string)advancedUserSettingsControl.GetLocalResourceObject("InvalidMask");
				maskCustomValidator.Display = ValidatorDisplay.None;
				maskCustomValidator.SetFocusOnError = true;
				// The server-side mask check runs on postback next to the client function named
				// below.
				maskCustomValidator.ServerValidate += new ServerValidateEventHandler(MaskCustomValidator_ServerValidate);
				maskCustomValidator.ClientValidationFunction = "Daldalio.Adaxes._StaticRoutePanel._validateNetworkMask";
				maskCustomValidator.ValidationGroup = "AdvSettings";
				maskPnl.Controls.Add(maskCustomValidator);

				ValidatorCalloutExtender maskCValEx = new ValidatorCalloutExtender();
				maskCValEx.ID = "MaskCValEx";
				maskCValEx.TargetControlID = maskCustomValidator.ID;
				maskCValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterValidMask");
				maskPnl.Controls.Add(maskCValEx);

				Panel metricPnl = new Panel();
				Controls.Add(metricPnl);
				metricPnl.CssClass = "column span-2";

				metricTextBox = new TextBox();
				metricTextBox.ID = "MetricTextBox";
				metricTextBox.CssClass = "textBox";
				metricTextBox.Width = new Unit(63, UnitType.Pixel);
				metricPnl.Controls.Add(metricTextBox);

				metricRequiredValidator = new RequiredValidator();
				metricRequiredValidator.ID = "MetricRVal";
				metricRequiredValidator.ControlToValidate = metricTextBox.ID;
				metricRequiredValidator.ErrorMessage = Strings.UnspecifiedValue;
				metricRequiredValidator.Display = ValidatorDisplay.None;
				metricRequiredValidator.SetFocusOnError = true;
				metricRequiredValidator.ValidationGroup = "AdvSettings";
				metricPnl.Controls.Add(metricRequiredValidator);

				ValidatorCalloutExtender metricRValEx = new ValidatorCalloutExtender();
				metricRValEx.ID = "MetricRValEx";
				metricRValEx.TargetControlID = metricRequiredValidator.ID;
				metricRValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterMetric");
				metricPnl.Controls.Add(metricRValEx);

				metricRegExpValidator = new RegExpValidator();
				metricRegExpValidator.ID = "MetricRegExpVal";
				metricRegExpValidator.ControlToValidate = metricTextBox.ID;
				metricRegExpValidator.ErrorMessage = (string)advancedUserSettingsControl.GetLocalResourceObject("InvalidMetric");
				metricRegExpValidator.Display = ValidatorDisplay.None;
				metricRegExpValidator.SetFocusOnError = true;
				// Requires the metric to consist of digits, so a negative number is rejected
				// before Value calls int.Parse.
				metricRegExpValidator.ValidationExpression = @"\d+";
				metricRegExpValidator.ValidationGroup = "AdvSettings";
				metricPnl.Controls.Add(metricRegExpValidator);

				ValidatorCalloutExtender metricRegExpValEx = new ValidatorCalloutExtender();
				metricRegExpValEx.ID = "MetricRegExpValEx";
				metricRegExpValEx.TargetControlID = metricRegExpValidator.ID;
				metricRegExpValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("EnterValidInteger");
				metricPnl.Controls.Add(metricRegExpValEx);

				Panel removePnl = new Panel();
				Controls.Add(removePnl);
				removePnl.CssClass = "column span-2 last margin-top-1";

				removeLink = new HyperLink();
				removePnl.Controls.Add(removeLink);
				removeLink.NavigateUrl = "javascript:{}";

				Image image = new Image();
				image.SkinID = "Common.Delete.Red";
				image.AlternateText = Strings.Remove;
				removeLink.Controls.Add(image);

				// Checks the destination against the mask. It is placed in the remove column but
				// validates the destination box and finds the mask box by MaskTextBoxID.
				destinationCustomValidator = new DestinationValidator();
				destinationCustomValidator.ID = "DestinationCVal";
				destinationCustomValidator.ControlToValidate = destinationTextBox.ID;
				destinationCustomValidator.ErrorMessage = (string)advancedUserSettingsControl.GetLocalResourceObject("InvalidAddress");
				destinationCustomValidator.Display = ValidatorDisplay.None;
				destinationCustomValidator.SetFocusOnError = true;
				destinationCustomValidator.MaskTextBoxID = maskTextBox.ID;
				destinationCustomValidator.ValidationGroup = "AdvSettings";
				removePnl.Controls.Add(destinationCustomValidator);

				ValidatorCalloutExtender destinationCValEx = new ValidatorCalloutExtender();
				destinationCValEx.ID = "DestinationCValEx";
				destinationCValEx.TargetControlID = destinationCustomValidator.ID;
				destinationCValEx.ErrorDescription = (string)advancedUserSettingsControl.GetLocalResourceObject("DestinationAddressInvalid");
				removePnl.Controls.Add(destinationCValEx);
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Creates the children during init so the text boxes exist when posted values are
				// loaded and the Enabled getter can read them.
				EnsureChildControls();
			}

			private static void MaskCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
			{
				try
				{
					IPAddress value = IPAddress.Parse(args.Value);
					byte[] bytes = value.GetAddressBytes();
					if ((bytes[0] & 0xF0) == 0)
					{
						args.IsValid = false;
						return;
					}
					// Becomes true at the first zero bit; any one bit after that makes the mask
					// invalid.
					bool noZeros = false;
					for (int i = 0; i < bytes.Length; i++)
					{
						for (int j = 7; j >= 0; j--)
						{
							if (((bytes[i] >> j) & 0x1) == 0)
							{
								noZeros = true;
							}
							else
							{
								if (noZeros)
								{
									args.IsValid = false;
									return;
								}
							}
						}
					}
					args.IsValid = true;
				}
				catch (FormatException)
				{
					args.IsValid = false;
				}
			}
		}

		private class DestinationValidator : BaseValidator
		{
			public string MaskTextBoxID
			{
				get
				{
					// Kept in view state, with an empty default until the row sets it.
					return ViewStateAccessor.GetValue("MaskTextBoxID", string.Empty);
				}
				set
				{
					ViewStateAccessor.SetValue("MaskTextBoxID", value);
				}
			}

			protected override string ClientScriptValidationFunction
			{
				get { return "Daldalio.Adaxes._StaticRoutePanel._validateDestinationValid"; }
			}

			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}

				base.AddClientScriptParameters(initParameters);

				// Looks up the mask box in the row's naming container and passes its client ID to
				// the client function under "masktextbox".
				Control maskTB = NamingContainer.FindControl(MaskTextBoxID);
				initParameters.Add("masktextbox", maskTB.ClientID);
			}

			protected override bool EvaluateIsValid()
			{
				try
				{
					// Empty boxes fail the parse and count as invalid here; the required
					// validators report those cases separately.
					byte[] destinationArr = IPAddress.Parse(GetControlValidationValue(ControlToValidate)).GetAddressBytes();
					byte[] maskArr = IPAddress.Parse(GetControlValidationValue(MaskTextBoxID)).GetAddressBytes();
					for (int i = 0; i < destinationArr.Length; i++)
					{
						if ((destinationArr[i] | maskArr[i]) != maskArr[i])
						{
							return false;
						}
					}
					return true;
				}
				catch (FormatException)
				{
					return false;
				}
			}
		}
	}
}

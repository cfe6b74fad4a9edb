#pragma warning restore 1591
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Globalization;
	using System.Net;
	using System.Text;
	using System.Web;
	using System.Web.Script.Serialization;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
	using Daldalio.Adaxes.Web.ManageDirectory;
	using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.UI.Common.UserControls;
	using Daldalio.Adaxes.Web.Utils;

	using BaseValidator = Daldalio.Adaxes.Web.UI.Common.Controls.BaseValidator;
	using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
	using Button = Daldalio.Adaxes.Web.UI.Common.Controls.Button;
	using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
	using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
	using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;
	using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
	using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
	using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
	using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
	using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
	using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;

	/// <summary>
	/// View for the 'Advanced Terminal Server User Settings' dialog.
	/// Represents a user control that provides ability to manage various AD and Terminal Services attributes of a user object.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/AdvancedUserSettingsControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.AdvancedUserSettingsControl")]
	public class AdvancedUserSettingsControl :
		ViewScriptUserControlBase,
		IAdvancedUserSettingsControl,
		IDirectoryObjectControl
	{
		private BoundDirectoryObjectInfo targetObject;

		private StaticRoutesPanel staticRoutesPnl;

		protected PersonHeader UserHeader;
		protected CheckBox EnableStartInitialProgramCheckBox;
		protected Label ProgramFileNameLabel;
		protected TextBox ProgramFileNameTextBox;
		protected Label StartInLabel;
		protected TextBox StartInTextBox;
		protected CheckBox ConnectClientDrivesAtLogonCheckBox;
		protected CheckBox ConnectClientPrintersAtLogonCheckBox;
		protected CheckBox DefaultToMainClientPrinterCheckBox;
		protected DropDownList EndDisconnectedSessionDropDownList;
		protected DropDownList ActiveSessionLimitDropDownList;
		protected DropDownList IdleSessionLimitDropDownList;
		protected RadioButton DisconnectFromSessionRadioButton;
		protected RadioButton EndSessionRadioButton;
		protected RadioButton FromAnyClientRadioButton;
		protected RadioButton FromOriginatingClientOnlyRadioButton;
		protected CheckBox EnableRemoteControlCheckBox;
		protected CheckBox RequireUserPermissionCheckBox;
		protected RadioButton ViewUserSessionRadioButton;
		protected RadioButton InteractWithSessionRadioButton;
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
		protected RadioButton AllowAccessRadioButton;
		protected RadioButton DenyAccessRadioButton;
		protected RadioButton ControlAccessThroughRemoteAccessPolicyRadioButton;
		protected CheckBox VerifyCallerIDCheckBox;
		protected TextBox CallerIDTextBox;
		protected RequiredValidator CallerIDRequiredValidator;
		protected ValidatorCalloutExtender CallerIDRequiredValidatorExt;
		protected RadioButton NoCallbackRadioButton;
		protected RadioButton SetByCallerRadioButton;
		protected RadioButton AlwaysCallbackToRadioButton;
		protected TextBox AlwaysCallbackToTextBox;
		protected RequiredValidator AlwaysCallbackToRequiredValidator;
		protected ValidatorCalloutExtender AlwaysCallbackToRequiredValidatorExt;
		protected CheckBox AssignStaticIPAddressCheckBox;
		protected TextBox StaticIPTextBox;
		protected RequiredValidator StaticIPRequiredValidator;
		protected ValidatorCalloutExtender StaticIPRequiredValidatorExt;
		protected CustomValidator StaticIPCustomValidator;
		protected ValidatorCalloutExtender StaticIPCustomValidatorEx;
		protected Label StaticRoutesLabel;
		protected HtmlTableCell StaticRoutesCell;
		protected Button SaveBtn;
		protected Button CancelBtn;

		private static readonly int[] standardTimeConstInMinutes = new int[] { 0, 1, 5, 10, 15, 30, 60, 120, 180, 1440, 2880 };

		private static readonly object cancelEventKey = new object();
		private static readonly object saveEventKey = new object();

		/// <summary>
		/// Gets or sets an object, whose Terminal Services Profile settings to manage.
		/// </summary>
		/// <returns>Information about an object, whose Terminal Services Profile settings to manage.</returns>
		public BoundDirectoryObjectInfo TargetObject
		{
			get
			{
				return this.targetObject;
			}

			set
			{
				// The person header is updated only when a different object is assigned.
				if (this.targetObject != value)
				{
					this.targetObject = value;
					this.UserHeader.TargetObject = this.targetObject;
				}
			}
		}

		/// <summary>
		/// Adds property names, which values must be loaded for the target object, to the list of required properties.
		/// </summary>
		/// <param name="requiredProperties">A list to add property names to.</param>
		public void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			((AdvancedUserSettingsControlPresenter)this.Presenter).AddRequiredProperties(requiredProperties);
		}

		/// <summary>
		/// Configures control using configuration elements.
		/// </summary>
		/// <param name="controlElement">A control element.</param>
		/// <param name="objectTypeElementFacade">An object type element facade.</param>
		public void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			// No configuration.
		}

		/// <summary>
		/// This event is raised when the 'Cancel' button is clicked in the dialog.
		/// </summary>
		public event EventHandler Cancel
		{
			add
			{
				this.Events.AddHandler(cancelEventKey, value);
			}

			remove
			{
				this.Events.RemoveHandler(cancelEventKey, value);
			}
		}

		/// <summary>
		/// This event is raised when the 'Save' button is clicked in the dialog.
		/// </summary>
		public event EventHandler Save
		{
			add
			{
				this.Events.AddHandler(saveEventKey, value);
			}

			remove
			{
				this.Events.RemoveHandler(saveEventKey, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the user is allowed to log on.
		/// </summary>
		/// <returns><b>true</b> if the user is allowed to log on; otherwise <b>false</b>.</returns>
		public bool AllowLogon
		{
			get
			{
				return this.AllowLogonCheckBox.Checked;
			}

			set
			{
				this.AllowLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets whether apply static routes after the connection is established.
		/// </summary>
		/// <returns><b>true</b> if static routes must be applied; otherwise <b>false</b>.</returns>
		public bool ApplyStaticRoutes
		{
			get
			{
				return this.StaticRoutesPnl.ApplyStaticRoutes;
			}

			set
			{
				this.StaticRoutesPnl.ApplyStaticRoutes = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to assign a Static IP address to the user connection.
		/// </summary>
		/// <returns><b>true</b> if Static IP address is to be assigned; otherwise <b>false</b>.</returns>
		public bool AssignStaticIPAddress
		{
			get
			{
				return this.AssignStaticIPAddressCheckBox.Checked;
			}

			set
			{
				this.AssignStaticIPAddressCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating what action the server must take when a connection with the client fails.
		/// </summary>
		/// <returns>A value that specifies what action the server must take when a connection with the client fails.</returns>
		public BrokenConnectionAction BrokenConnectionAction
		{
			get
			{
				// Any state other than "disconnect" checked is read as Terminate.
				return this.DisconnectFromSessionRadioButton.Checked ?
					BrokenConnectionAction.Disconnect :
					BrokenConnectionAction.Terminate;
			}

			set
			{
				if (value == BrokenConnectionAction.Terminate)
				{
					this.EndSessionRadioButton.Checked = true;
				}
				else
				{
					this.DisconnectFromSessionRadioButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the callback caller when the callback option is to always callback to a specified number.
		/// </summary>
		/// <returns>The callback caller's name.</returns>
		public string CallbackCaller
		{
			get
			{
				return this.AlwaysCallbackToTextBox.Text;
			}

			set
			{
				this.AlwaysCallbackToTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the callback options the network administrator chooses to allow for a user.
		/// </summary>
		/// <returns>The callback options.</returns>
		public CallbackOption CallbackOptions
		{
			get
			{
				// If no callback option button is checked, the getter reports NoCallback.
				if (this.SetByCallerRadioButton.Checked)
				{
					return CallbackOption.SetByCaller;
				}
				else
				if (this.AlwaysCallbackToRadioButton.Checked)
				{
					return CallbackOption.Always;
				}
				else
				{
					return CallbackOption.NoCallback;
				}
			}

			set
			{
				switch (value)
				{
				case CallbackOption.NoCallback:
					this.NoCallbackRadioButton.Checked = true;
					break;
				case CallbackOption.SetByCaller:
					this.SetByCallerRadioButton.Checked = true;
					break;
				case CallbackOption.Always:
					this.AlwaysCallbackToRadioButton.Checked = true;
					// The callback number box follows the callback permission.
					// AdjustControlsEnableState runs later and does not recheck that permission.
					this.AlwaysCallbackToTextBox.Enabled = this.CanChangeCallbackOptions;
					break;
				default:
					// Any value outside the three defined options throws, and no radio button is
					// changed.
					throw new ArgumentOutOfRangeException("value");
				}
			}
		}

		/// <summary>
		/// Gets or sets the caller ID.
		/// </summary>
		/// <returns>A caller ID.</returns>
		public string CallerId
		{
			get
			{
				return this.CallerIDTextBox.Text;
			}

			set
			{
				this.CallerIDTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the callback options.
		/// </summary>
		/// <returns><b>true</b> if the changing the callback options is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeCallbackOptions
		{
			get
			{
				return this.NoCallbackRadioButton.Enabled;
			}

			set
			{
				this.NoCallbackRadioButton.Enabled = value;
				this.SetByCallerRadioButton.Enabled = value;
				this.AlwaysCallbackToRadioButton.Enabled = value;
				this.AlwaysCallbackToTextBox.Enabled = value;
				this.AlwaysCallbackToRequiredValidator.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the caller ID.
		/// </summary>
		/// <returns><b>true</b> if the changing the caller ID is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeCallerId
		{
			get
			{
				return this.VerifyCallerIDCheckBox.Enabled;
			}

			set
			{
				this.VerifyCallerIDCheckBox.Enabled = value;
				this.CallerIDTextBox.Enabled = value;
				this.CallerIDRequiredValidator.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the "Environment" section settings.
		/// </summary>
		/// <returns><b>true</b> if the changing the "Environment" section settings is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeEnvironmentSection
		{
			get
			{
				return this.EnableStartInitialProgramCheckBox.Enabled;
			}

			set
			{
				this.EnableStartInitialProgramCheckBox.Enabled = value;
				this.ProgramFileNameTextBox.Enabled = value;
				this.StartInTextBox.Enabled = value;
				this.ConnectClientDrivesAtLogonCheckBox.Enabled = value;
				this.ConnectClientPrintersAtLogonCheckBox.Enabled = value;
				this.DefaultToMainClientPrinterCheckBox.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the remote access permission.
		/// </summary>
		/// <returns><b>true</b> if the changing the remote access permission is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeRemoteAccessPermission
		{
			get
			{
				return this.AllowAccessRadioButton.Enabled;
			}

			set
			{
				this.AllowAccessRadioButton.Enabled = value;
				this.DenyAccessRadioButton.Enabled = value;
				this.ControlAccessThroughRemoteAccessPolicyRadioButton.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the "Remote Control" section settings.
		/// </summary>
		/// <returns><b>true</b> if the changing the "Remote Control" section settings is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeRemoteControlSection
		{
			get
			{
				return this.EnableRemoteControlCheckBox.Enabled;
			}

			set
			{
				this.EnableRemoteControlCheckBox.Enabled = value;
				this.RequireUserPermissionCheckBox.Enabled = value;
				this.ViewUserSessionRadioButton.Enabled = value;
				this.InteractWithSessionRadioButton.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the "Sessions" section settings.
		/// </summary>
		/// <returns><b>true</b> if the changing the "Sessions" section settings is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeSessionSection
		{
			get
			{
				return this.EndDisconnectedSessionDropDownList.Enabled;
			}

			set
			{
				this.EndDisconnectedSessionDropDownList.Enabled = value;
				this.ActiveSessionLimitDropDownList.Enabled = value;
				this.IdleSessionLimitDropDownList.Enabled = value;
				this.DisconnectFromSessionRadioButton.Enabled = value;
				this.EndSessionRadioButton.Enabled = value;
				this.FromAnyClientRadioButton.Enabled = value;
				this.FromOriginatingClientOnlyRadioButton.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the static IP address.
		/// </summary>
		/// <returns><b>true</b> if the changing the static IP address is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeStaticIP
		{
			get
			{
				return this.AssignStaticIPAddressCheckBox.Enabled;
			}

			set
			{
				this.AssignStaticIPAddressCheckBox.Enabled = value;
				this.StaticIPTextBox.Enabled = value;
				this.StaticIPRequiredValidator.Enabled = value;
				this.StaticIPCustomValidator.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the static routes.
		/// </summary>
		/// <returns><b>true</b> if the changing the static routes is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeStaticRoutes
		{
			get
			{
				// Accessing this property creates the static routes panel if it does not exist
				// yet, so the getter is valid even before OnInit.
				this.EnsureStaticRoutePanel();
				return this.staticRoutesPnl.Enabled;
			}

			set
			{
				this.EnsureStaticRoutePanel();
				this.staticRoutesPnl.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether to enable changing the Terminal Services profile section settings.
		/// </summary>
		/// <returns><b>true</b> if the changing the Terminal Services profile section settings is to be enabled; otherwise <b>false</b>.</returns>
		public bool CanChangeTerminalServicesProfileSection
		{
			get
			{
				return this.ProfilePathTextBox.Enabled;
			}

			set
			{
				this.ProfilePathTextBox.Enabled = value;
				this.LocalHomeFolderRadioButton.Enabled = value;
				this.LocalHomeFolderTextBox.Enabled = value;
				this.LocalHomeFolderRegxpValidator.Enabled = value;
				this.NetworkHomeFolderRadioButton.Enabled = value;
				this.DriveDropDownList.Enabled = value;
				this.NetworkHomeFolderTextBox.Enabled = value;
				this.NetworkHomeFolderRequiredValidator.Enabled = value;
				this.NetworkHomeFolderRegexpValidator.Enabled = value;
				this.AllowLogonCheckBox.Enabled = value;
				this.AdjustSaveButtonEnabledState();
			}
		}

		/// <summary>
		/// Gets or sets whether drives are to be mapped for the client.
		/// </summary>
		/// <returns><b>true</b> if the connection of the client default drives is to be enabled; otherwise <b>false</b>.</returns>
		public bool ConnectClientDrivesAtLogon
		{
			get
			{
				return this.ConnectClientDrivesAtLogonCheckBox.Checked;
			}

			set
			{
				this.ConnectClientDrivesAtLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to map the printers to the client's default printer.
		/// </summary>
		/// <returns><b>true</b> if printer re-direction is to be enabled; otherwise <b>false</b>.</returns>
		public bool ConnectClientPrintersAtLogon
		{
			get
			{
				return this.ConnectClientPrintersAtLogonCheckBox.Checked;
			}

			set
			{
				this.ConnectClientPrintersAtLogonCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to default to the main client printer.
		/// </summary>
		/// <returns><b>true</b> if the main client printer is to be used when multiple printers are connected; otherwise <b>false</b>.</returns>
		public bool DefaultToMainPrinter
		{
			get
			{
				return this.DefaultToMainClientPrinterCheckBox.Checked;
			}

			set
			{
				this.DefaultToMainClientPrinterCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets the permission of Remote Access Dial In for the user.
		/// </summary>
		/// <returns>The permission of Remote Access Dial In for the user.</returns>
		public DialInRemoteAccessQualifier DialInRemoteAccessQualifier
		{
			get
			{
				// If none of the three buttons is checked, the value falls through to
				// ControlAccessThroughNPS.
				if (this.AllowAccessRadioButton.Checked)
				{
					return DialInRemoteAccessQualifier.AllowAccess;
				}
				else
				if (this.DenyAccessRadioButton.Checked)
				{
					return DialInRemoteAccessQualifier.DenyAccess;
				}
				else
				{
					return DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy;
				}
			}

			set
			{
				switch (value)
				{
				case DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy:
					this.ControlAccessThroughRemoteAccessPolicyRadioButton.Checked = true;
					break;
				case DialInRemoteAccessQualifier.AllowAccess:
					this.AllowAccessRadioButton.Checked = true;
					break;
				case DialInRemoteAccessQualifier.DenyAccess:
					this.DenyAccessRadioButton.Checked = true;
					break;
				default:
					// An undefined qualifier throws, and the current selection is left unchanged.
					throw new ArgumentOutOfRangeException("value");
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum connection time.
		/// </summary>
		/// <returns>The maximum connection time in seconds.</returns>
		public int MaxConnectionTime
		{
			get
			{
				int result = 0;
				// A missing or non-numeric selection is read as 0, the "Never" item. The value is
				// a minute count from the list.
				if (int.TryParse(this.ActiveSessionLimitDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				else
				{
					return 0;
				}
			}

			set
			{
				// The item has to exist before SelectedValue is set. Otherwise, assigning a value
				// that is not in the list would throw.
				EnsureTimeValueInList(this.ActiveSessionLimitDropDownList, value);
				this.ActiveSessionLimitDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the maximum disconnection time.
		/// </summary>
		/// <returns>The maximum disconnection time in seconds.</returns>
		public int MaxDisconnectionTime
		{
			get
			{
				int result = 0;
				if (int.TryParse(this.EndDisconnectedSessionDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				else
				{
					return 0;
				}
			}

			set
			{
				EnsureTimeValueInList(this.EndDisconnectedSessionDropDownList, value);
				this.EndDisconnectedSessionDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets the maximum idle time.
		/// </summary>
		/// <returns>The maximum idle time in seconds.</returns>
		public int MaxIdleTime
		{
			get
			{
				int result = 0;
				if (int.TryParse(this.IdleSessionLimitDropDownList.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
				else
				{
					return 0;
				}
			}

			set
			{
				EnsureTimeValueInList(this.IdleSessionLimitDropDownList, value);
				this.IdleSessionLimitDropDownList.SelectedValue = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets what action is to be taken when a user reconnects with a client from which they were previously connected.
		/// </summary>
		/// <returns>An object that specifies what action the server must take when a user reconnects with a client
		/// from which they were previously connected.</returns>
		public ReconnectionAction ReconnectionAction
		{
			get
			{
				// Any state other than "from any client" checked is read as requiring the
				// originating client.
				return this.FromAnyClientRadioButton.Checked ?
					ReconnectionAction.AllowFromAnyComputer :
					ReconnectionAction.AllowFromOriginalComputerOnly;
			}

			set
			{
				if (value == ReconnectionAction.AllowFromOriginalComputerOnly)
				{
					this.FromOriginatingClientOnlyRadioButton.Checked = true;
				}
				else
				{
					this.FromAnyClientRadioButton.Checked = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the remote control settings.
		/// </summary>
		/// <returns>The remote control settings.</returns>
		public RemoteControlSettings RemoteControlSettings
		{
			get
			{
				if (this.EnableRemoteControlCheckBox.Checked)
				{
					// With remote control enabled, the level is View only when that button is
					// checked. Every other state maps to Interact.
					var level = this.ViewUserSessionRadioButton.Checked ? RemoteControlLevel.ViewOnly : RemoteControlLevel.FullControl;
					return new RemoteControlSettings(this.RequireUserPermissionCheckBox.Checked, level);
				}
				else
				{
					return new RemoteControlSettings();
				}
			}

			set
			{
				// When remote control is disabled, the permission and level controls keep their
				// previous state. The getter ignores them while the box is unchecked.
				if (value.Enabled)
				{
					this.EnableRemoteControlCheckBox.Checked = true;
					this.RequireUserPermissionCheckBox.Checked = value.RequiredUserPermission;
					if (value.Level == RemoteControlLevel.ViewOnly)
					{
						this.ViewUserSessionRadioButton.Checked = true;
					}
					else
					{
						this.InteractWithSessionRadioButton.Checked = true;
					}
				}
				else
				{
					this.EnableRemoteControlCheckBox.Checked = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the IP address array that uniquely identifies the client.
		/// </summary>
		/// <returns>the IP address array.</returns>
		public IPAddress StaticIPAddress
		{
			get
			{
				// An empty or unparseable box yields null rather than throwing.
				// StaticIPCustomValidator reports the parse failure to the user separately.
				if (string.IsNullOrEmpty(this.StaticIPTextBox.Text))
				{
					return null;
				}

				try
				{
					return IPAddress.Parse(this.StaticIPTextBox.Text);
				}
				catch (FormatException)
				{
					return null;
				}
			}

			set
			{
				// IPAddress.Any is treated as "no static address" and shown as an empty box.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (value.Equals(IPAddress.Any))
				{
					this.StaticIPTextBox.Text = string.Empty;
				}
				else
				{
					this.StaticIPTextBox.Text = value.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets the path and file name of the terminal server's initial program files.
		/// </summary>
		/// <returns>The path and file name of the terminal server's initial program file.</returns>
		public string TerminalServicesInitialProgram
		{
			get
			{
				// While the box is unchecked, the getter returns empty even if the text box still
				// holds a value.
				return this.EnableStartInitialProgramCheckBox.Checked ?
					this.ProgramFileNameTextBox.Text : string.Empty;
			}

			set
			{
				// Cannot set this.EnableStartInitialProgramCheckBox.Checked = false,
				// because correct value of this.EnableStartInitialProgramCheckBox.Checked
				// depends on (and is calculated from) setting of TerminalServicesWorkDirectory.
				if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(this.TerminalServicesWorkDirectory))
				{
					this.EnableStartInitialProgramCheckBox.Checked = false;
				}
				else
				{
					this.EnableStartInitialProgramCheckBox.Checked = true;
				}

				this.ProgramFileNameTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the terminal server's working directory.
		/// </summary>
		/// <returns>The terminal server's working directory.</returns>
		public string TerminalServicesWorkDirectory
		{
			get
			{
				return this.EnableStartInitialProgramCheckBox.Checked ?
					this.StartInTextBox.Text : string.Empty;
			}

			set
			{
				// Cannot set this.EnableStartInitialProgramCheckBox.Checked = false,
				// because correct value of this.EnableStartInitialProgramCheckBox.Checked
				// depends on (and is calculated from) setting of TerminalServicesInitialProgram.
				if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(this.TerminalServicesInitialProgram))
				{
					this.EnableStartInitialProgramCheckBox.Checked = false;
				}
				else
				{
					this.EnableStartInitialProgramCheckBox.Checked = true;
				}

				this.StartInTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the path for the roaming profile.
		/// </summary>
		/// <returns>The path for the roaming profile if the user has one; otherwise <c>null</c>.</returns>
		public string TerminalServicesProfilePath
		{
			get
			{
				return this.ProfilePathTextBox.Text;
			}

			set
			{
				this.ProfilePathTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the directory for the home directory.
		/// </summary>
		/// <returns>The directory for the home directory if the user has one; otherwise <c>null</c>.</returns>
		public string TerminalServicesHomeDirectory
		{
			get
			{
				if (this.NetworkHomeFolderRadioButton.Checked)
				{
					return this.NetworkHomeFolderTextBox.Text;
				}
				else
				{
					return this.LocalHomeFolderTextBox.Text;
				}
			}

			set
			{
				// A null value selects the local folder option and leaves both text boxes
				// unchanged.
				if (value == null)
				{
					this.LocalHomeFolderRadioButton.Checked = true;
				}
				else
				{
					// A path starting with two backslashes is treated as a UNC network share.
					// Anything else is treated as a local path.
					if (value.StartsWith(@"\\", StringComparison.Ordinal))
					{
						this.NetworkHomeFolderRadioButton.Checked = true;
						this.NetworkHomeFolderTextBox.Text = value;
						// Check whether need to set drive letter to default letter
						// (can't do it in the page initialization because overall
						// initialization procedure is transactional).
						if (this.DriveDropDownList.SelectedIndex == -1)
						{
							this.DriveDropDownList.SelectedIndex = this.DriveDropDownList.Items.Count - 1;
						}
					}
					else
					{
						this.LocalHomeFolderRadioButton.Checked = true;
						this.LocalHomeFolderTextBox.Text = value;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the drive letter associated with the share for the home directory (if specified).
		/// </summary>
		/// <returns>The drive letter associated with the share for the home directory if the user has one; otherwise <c>null</c>.</returns>
		public string TerminalServicesHomeDrive
		{
			get
			{
				// When the local folder option is chosen, the drive is reported as empty
				// regardless of the list selection.
				if (this.NetworkHomeFolderRadioButton.Checked)
				{
					return this.DriveDropDownList.SelectedValue;
				}
				else
				{
					return string.Empty;
				}
			}

			set
			{
				// An empty or null drive selects the last item, Z:.
				if (string.IsNullOrEmpty(value))
				{
					this.DriveDropDownList.SelectedIndex = this.DriveDropDownList.Items.Count - 1;
				}
				else
				{
					// Setting SelectedValue to a letter that is not in the C: to Z: list throws.
					this.DriveDropDownList.SelectedValue = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to enable callback.
		/// </summary>
		/// <returns><b>true</b> if the callback is to be enabled; otherwise <b>false</b>.</returns>
		public bool VerifyCallerId
		{
			get
			{
				return this.VerifyCallerIDCheckBox.Checked;
			}

			set
			{
				this.VerifyCallerIDCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Returns static routes.
		/// </summary>
		/// <returns>The collection of static routes.</returns>
		public ICollection<StaticRouteInfo> GetStaticRoutes()
		{
			return this.StaticRoutesPnl.GetStaticRoutes();
		}

		/// <summary>
		/// Sets static routes.
		/// </summary>
		/// <param name="staticRoutes">The collection of static routes.</param>
		public void SetStaticRoutes(ICollection<StaticRouteInfo> staticRoutes)
		{
			this.StaticRoutesPnl.SetStaticRoutes(staticRoutes);
		}

		#region UserControlView overrides

		/// <summary>
		/// Gets the presenter for the control.
		/// </summary>
		/// <returns>The presenter for the control. Cannot be <b>null</b>.</returns>
		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new AdvancedUserSettingsControlPresenter(this);
		}

		/// <summary>
		/// Gets the static routes panel control (creates it if necessary).
		/// Note that this control is not predefined in markup, but rendered with custom HTML-code.
		/// </summary>
		/// <returns>The static routes panel control.</returns>
		private StaticRoutesPanel StaticRoutesPnl
		{
			get
			{
				this.EnsureStaticRoutePanel();
				return this.staticRoutesPnl;
			}
		}

		#endregion

		#region Page event handlers

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Handlers are attached on every request because ASP.NET event subscriptions are not
			// persisted between requests.
			this.StaticIPCustomValidator.ServerValidate += IpValidator_ServerValidate;
			this.CancelBtn.Click += this.CancelBtn_Click;
			this.SaveBtn.Click += this.SaveBtn_Click;

			// Items are added to the time lists only on the first request. On a postback they come
			// back from control state instead, so adding them here as well would duplicate them.
			if (!this.Page.IsPostBack)
			{
				// Only the standard values are added on first load. Values outside the standard
				// set are added later by the MaxConnectionTime, MaxDisconnectionTime and
				// MaxIdleTime setters.
				populateTimeDropDownList(this.EndDisconnectedSessionDropDownList, standardTimeConstInMinutes);
				populateTimeDropDownList(this.ActiveSessionLimitDropDownList, standardTimeConstInMinutes);
				populateTimeDropDownList(this.IdleSessionLimitDropDownList, standardTimeConstInMinutes);
			}

			// This initializer cannot be moved to the !IsPostBack block,
			// because the new value depends on the initial settings
			// (see the setter of the TerminalServicesHomeDirectory property).
			this.populateDriveDropDownList();
			// The static routes panel has to exist in the tree at Init, before client state and
			// posted values are loaded into it.
			this.EnsureStaticRoutePanel();

			// Registration is required every request; without it, SaveControlState and
			// LoadControlState are not called and the time list items would be lost on postback.
			this.Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Restores control-state information from a previous page request that was saved 
		/// by the <see cref="M:System.Web.UI.Control.SaveControlState"/> method.
		/// </summary>
		/// <param name="savedState">An <see cref="T:System.Object"/> that contains the saved control state to be restored.</param>
		protected override void LoadControlState(object savedState)
		{
			// With no saved state, nothing is rebuilt. The time lists then stay as filled in
			// OnInit.
			if (savedState == null)
			{
				return;
			}

			var state = (object[])savedState;

			base.LoadControlState(state[0]);
			// On a postback, the time lists are rebuilt here from the saved values, since OnInit
			// fills them only on the first request. This has to happen before posted selections
			// are applied.
			populateTimeDropDownList(this.EndDisconnectedSessionDropDownList, (int[])state[1]);
			populateTimeDropDownList(this.ActiveSessionLimitDropDownList, (int[])state[2]);
			populateTimeDropDownList(this.IdleSessionLimitDropDownList, (int[])state[3]);
		}

		/// <summary>
		/// Raises the <see cref="Cancel"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnCancel(EventArgs e)
		{
			// Handlers are stored in the control's Events list under a private key and invoked
			// with this control as the sender.
			var handler = this.Events[cancelEventKey] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.AdjustControlsEnableState();
		}

		/// <summary>
		/// Raises the <see cref="Save"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnSave(EventArgs e)
		{
			var handler = this.Events[saveEventKey] as EventHandler;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Saves control-state changes that have occurred since the time the page was posted to the server.
		/// </summary>
		/// <returns>The changes to the control state.</returns>
		protected override object SaveControlState()
		{
			// The element order here must match the indexes read in LoadControlState: base state
			// at 0, then the disconnected, active and idle lists at 1 to 3.
			return new object[]
			{
				base.SaveControlState(),
				getDropDownListItems(this.EndDisconnectedSessionDropDownList),
				getDropDownListItems(this.ActiveSessionLimitDropDownList),
				getDropDownListItems(this.IdleSessionLimitDropDownList)
			};
		}

		/// <summary>
		/// Each control is ANDed with the state of its owning checkbox or radio button. This step
		/// can only disable controls, never enable them, so a section disabled by a CanChange*
		/// setter stays disabled. It runs at Load, after postback data has set the checkboxes.
		/// </summary>
		private void AdjustControlsEnableState()
		{
			this.ProgramFileNameTextBox.Enabled = this.ProgramFileNameTextBox.Enabled && this.EnableStartInitialProgramCheckBox.Checked;
			this.StartInTextBox.Enabled = this.StartInTextBox.Enabled && this.EnableStartInitialProgramCheckBox.Checked;

			this.RequireUserPermissionCheckBox.Enabled = this.RequireUserPermissionCheckBox.Enabled && this.EnableRemoteControlCheckBox.Checked;
			this.ViewUserSessionRadioButton.Enabled = this.ViewUserSessionRadioButton.Enabled && this.EnableRemoteControlCheckBox.Checked;
			this.InteractWithSessionRadioButton.Enabled = this.InteractWithSessionRadioButton.Enabled && this.EnableRemoteControlCheckBox.Checked;
			this.LocalHomeFolderTextBox.Enabled = this.LocalHomeFolderTextBox.Enabled && this.LocalHomeFolderRadioButton.Checked;
			this.LocalHomeFolderRegxpValidator.Enabled = this.LocalHomeFolderRegxpValidator.Enabled && this.LocalHomeFolderRadioButton.Checked;
			this.DriveDropDownList.Enabled = this.DriveDropDownList.Enabled && this.NetworkHomeFolderRadioButton.Checked;
			this.NetworkHomeFolderTextBox.Enabled = this.NetworkHomeFolderTextBox.Enabled && this.NetworkHomeFolderRadioButton.Checked;
			this.NetworkHomeFolderRequiredValidator.Enabled = this.NetworkHomeFolderRequiredValidator.Enabled && this.NetworkHomeFolderRadioButton.Checked;
			this.NetworkHomeFolderRegexpValidator.Enabled = this.NetworkHomeFolderRegexpValidator.Enabled && this.NetworkHomeFolderRadioButton.Checked;
			this.CallerIDTextBox.Enabled = this.CallerIDTextBox.Enabled && this.VerifyCallerIDCheckBox.Checked;
			this.CallerIDRequiredValidator.Enabled = this.CallerIDRequiredValidator.Enabled && this.VerifyCallerIDCheckBox.Checked;
			this.AlwaysCallbackToTextBox.Enabled = this.AlwaysCallbackToTextBox.Enabled && this.AlwaysCallbackToRadioButton.Checked;
			this.AlwaysCallbackToRequiredValidator.Enabled = this.AlwaysCallbackToRequiredValidator.Enabled && this.AlwaysCallbackToRadioButton.Checked;
			this.StaticIPTextBox.Enabled = this.StaticIPTextBox.Enabled && this.AssignStaticIPAddressCheckBox.Checked;
			this.StaticIPRequiredValidator.Enabled = this.StaticIPRequiredValidator.Enabled && this.AssignStaticIPAddressCheckBox.Checked;
			this.StaticIPCustomValidator.Enabled = this.StaticIPCustomValidator.Enabled && this.AssignStaticIPAddressCheckBox.Checked;
		}

		/// <summary>
		/// Save stays enabled while at least one section is editable. It is recomputed by every
		/// CanChange* setter.
		/// </summary>
		private void AdjustSaveButtonEnabledState()
		{
			this.SaveBtn.Enabled =
				this.CanChangeCallbackOptions ||
				this.CanChangeCallerId ||
				this.CanChangeEnvironmentSection ||
				this.CanChangeRemoteAccessPermission ||
				this.CanChangeRemoteControlSection ||
				this.CanChangeSessionSection ||
				this.CanChangeStaticIP ||
				this.CanChangeStaticRoutes ||
				this.CanChangeTerminalServicesProfileSection;
		}

		/// <summary>
		/// Splits a minute count into days, the remainder hours and remainder minutes, and returns
		/// "Never" for 0. For example, 1500 minutes gives 1 day, 1 hour (25 % 24) and 0 minutes, so
		/// the minute part is omitted. 2880 gives 2 days only.
		/// </summary>
		private static string BuildTimeListItemText(int timeMinutes)
		{
			if (timeMinutes == 0)
			{
				return global::Resources.Strings.Never;
			}

			var minutes = timeMinutes % 60;
			var hours = timeMinutes / 60;
			// The hour count is taken modulo 24 because whole days are already shown by the day
			// part.
			var hoursOffset = hours % 24;
			var days = timeMinutes / (60 * 24);

			var result = new StringBuilder();
			if (days != 0)
			{
				string dayDesc = BuildTimePartDescription(days, global::Resources.Strings.DayTemplate, global::Resources.Strings.DaysTemplate);
				result.Append(dayDesc);
			}
			if (hoursOffset != 0)
			{
				string hourDesc = BuildTimePartDescription(hoursOffset, global::Resources.Strings.HourTemplate, global::Resources.Strings.HoursTemplate);
				if (result.Length != 0)
				{
					result.Append(' ');
				}
				result.Append(hourDesc);
			}
			if (minutes != 0)
			{
				string minuteDesc = BuildTimePartDescription(minutes, global::Resources.Strings.MinuteTemplate, global::Resources.Strings.MinutesTemplate);
				if (result.Length != 0)
				{
					result.Append(' ');
				}
				result.Append(minuteDesc);
			}
			return result.ToString();
		}

		private static string BuildTimePartDescription(int timePart, string singleTimePartTemplate, string pluralTimePartTemplate)
		{
			if (timePart == 0)
			{
				return string.Empty;
			}

			// Exactly 1 uses the singular template; any other positive count uses the plural one.
			// The count is formatted into the template with the invariant culture.
			string text = timePart == 1 ? singleTimePartTemplate : pluralTimePartTemplate;
			return string.Format(CultureInfo.InvariantCulture, text, timePart);
		}

		private static ListItem CreateTimeListItem(int minutes)
		{
			string text = BuildTimeListItemText(minutes);
			// The item value is the raw minute count in invariant culture, the format the time
			// properties and EnsureTimeValueInList parse and compare.
			return new ListItem(text, minutes.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The panel is created lazily, the first time any member needs it, and is added to
		/// StaticRoutesCell. Creating it again would add a second panel, hence the null check.
		/// </summary>
		private void EnsureStaticRoutePanel()
		{
			if (this.staticRoutesPnl == null)
			{
				this.staticRoutesPnl = new StaticRoutesPanel();
				this.staticRoutesPnl.CssClass = "clear";
				this.StaticRoutesCell.Controls.Add(this.staticRoutesPnl);
			}
		}

		/// <summary>
		/// Adds a list item for a value that is not among the standard choices, so that setting
		/// SelectedValue afterwards does not fail. The search for a gap starts at index 1, skipping
		/// the first item, and stops one short of the last item so that i + 1 stays in range. If no
		/// gap matches, the item is appended at the end.
		/// </summary>
		private static void EnsureTimeValueInList(DropDownList control, int newValue)
		{
			string newValueString = newValue.ToString(CultureInfo.InvariantCulture);
			var item = control.Items.FindByValue(newValueString);
			if (item == null)
			{
				string text = BuildTimeListItemText(newValue);
				int insertPos = control.Items.Count;
				for (int i = 1; i < control.Items.Count - 1; ++i)
				{
					// The search assumes every item value is an invariant-culture integer, which
					// holds for items created by CreateTimeListItem.
					int cur = int.Parse(control.Items[i].Value, CultureInfo.InvariantCulture);
					int next = int.Parse(control.Items[i + 1].Value, CultureInfo.InvariantCulture);
					if (cur < newValue && newValue < next)
					{
						insertPos = i;
						break;
					}
				}
				control.Items.Insert(insertPos, new ListItem(text, newValueString));
			}
		}

		/// <summary>
		/// Item values are saved as integers in control state. An item inserted by
		/// EnsureTimeValueInList is therefore rebuilt on postback and can still be selected.
		/// </summary>
		private static object getDropDownListItems(DropDownList control)
		{
			var items = new List<int>();
			foreach (ListItem item in control.Items)
			{
				int val = int.Parse(item.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
				items.Add(val);
			}
			return items.ToArray();
		}

		private void populateDriveDropDownList()
		{
			// Adds C: through Z:, so the last index is Z:. This becomes the default drive when no
			// drive is set.
			for (char letter = 'C'; letter <= 'Z'; ++letter)
			{
				var s = letter + ":";
				this.DriveDropDownList.Items.Add(new ListItem(s, s));
			}
		}

		private static void populateTimeDropDownList(DropDownList control, int[] itemsValue)
		{
			foreach (var val in itemsValue)
			{
				control.Items.Add(CreateTimeListItem(val));
			}
		}

		/// <summary>
		/// Shared by the static IP box and each route's destination box. Any text that
		/// IPAddress.Parse accepts, IPv4 or IPv6, is valid.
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
			this.OnCancel(e);
		}

		private void SaveBtn_Click(object sender, EventArgs e)
		{
			// Since "causes validation" is true and "validation group" is not set,
			// the Click event of the button will be fired after all the server-side validation.
			// However, the validation may result in its failure, in this case
			// we must not process this event.
			if (this.Page.IsValid)
			{
				// Save subscribers run only after page validation has passed.
				this.OnSave(e);
			}
		}

		#endregion

		#region Inner classes

		#region StaticRoutesPanel

		/// <summary>
		/// Describes the static routes list.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.StaticRoutesPanelControl")]
		private class StaticRoutesPanel : ScriptControlBase
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="StaticRoutesPanel"/> class.
			/// </summary>
			public StaticRoutesPanel()
			{
				// Client state must be enabled for LoadClientState to receive the row index list
				// posted by the client component.
				this.EnabledClientState = true;
			}

			#region Instance fields

			private AdvancedUserSettingsControl advancedUserSettingsControl;

			private CheckBox enableCheckBox;

			private Panel staticRoutesPanel;

			private HyperLink addLink;

			#endregion

			#region Instance properties

			/// <summary>
			/// Gets or sets whether apply static routes after the connection is established.
			/// </summary>
			/// <returns><b>true</b> if static routes must be applied; otherwise <b>false</b>.</returns>
			public bool ApplyStaticRoutes
			{
				get
				{
					this.EnsureChildControls();

					return this.enableCheckBox.Checked;
				}

				set
				{
					this.EnsureChildControls();

					this.enableCheckBox.Checked = value;
					this.AdjustStaticRoutePanelsEnabledState();
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether the control is enabled.
			/// </summary>
			/// <returns><b>true</b> if the control is enabled; otherwise <c>false</c>.</returns>
			public override bool Enabled
			{
				get
				{
					this.EnsureChildControls();

					return this.enableCheckBox.Enabled;
				}

				set
				{
					this.EnsureChildControls();

					this.enableCheckBox.Enabled = value;

					// Rows are editable only when the panel is enabled and the box is checked. The
					// box itself follows only the permission flag.
					var contentsEnabled = value && this.enableCheckBox.Checked;
					foreach (StaticRoutePanel panel in this.staticRoutesPanel.Controls)
					{
						panel.Enabled = contentsEnabled;
					}

					// An empty display value restores the default CSS display. "none" hides the
					// link without removing it from the markup.
					this.addLink.Style[HtmlTextWriterStyle.Display] = contentsEnabled ? string.Empty : "none";
				}
			}

			/// <summary>
			/// Gets a value that corresponds to an <see cref="T:System.Web.UI.HtmlTextWriterTag"/> value 
			/// that represents this ASP.NET server control on the browser.
			/// </summary>
			/// <returns>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> values.</returns>
			protected override HtmlTextWriterTag TagKey
			{
				get
				{
					return HtmlTextWriterTag.Div;
				}
			}

			/// <summary>
			/// Walks up the parent chain and caches the first enclosing
			/// AdvancedUserSettingsControl, whose local resources supply captions and messages. The
			/// panel must already be in the control tree when child controls are built. Otherwise
			/// this throws InvalidOperationException.
			/// </summary>
			private AdvancedUserSettingsControl AdvancedUserSettingsControl
			{
				get
				{
					if (this.advancedUserSettingsControl == null)
					{
						for (var current = this.Parent; current != null; current = current.Parent)
						{
							this.advancedUserSettingsControl = current as AdvancedUserSettingsControl;
							if (this.advancedUserSettingsControl != null)
							{
								break;
							}
						}

						if (this.advancedUserSettingsControl == null)
						{
							throw new InvalidOperationException();
						}
					}

					return this.advancedUserSettingsControl;
				}
			}

			#endregion

			#region Instance methods

			/// <summary>
			/// Returns static routes.
			/// </summary>
			/// <returns>The collection of static routes.</returns>
			public ICollection<StaticRouteInfo> GetStaticRoutes()
			{
				this.EnsureChildControls();

				var result = new List<StaticRouteInfo>();

				// Rows whose text does not parse are left out silently, so the returned collection
				// can be shorter than the number of rows shown. The returned list is read-only.
				foreach (StaticRoutePanel panel in this.staticRoutesPanel.Controls)
				{
					try
					{
						result.Add(panel.Value);
					}
					catch (FormatException)
					{
						// Skip malformed static route
					}
					catch (OverflowException)
					{
					}
				}

				return result.AsReadOnly();
			}

			/// <summary>
			/// Sets static routes.
			/// </summary>
			/// <param name="value">The collection of static routes.</param>
			public void SetStaticRoutes(ICollection<StaticRouteInfo> value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				this.EnsureChildControls();

				// Replaces every existing row. An empty collection unchecks the apply box and
				// leaves one blank row. A non-empty one checks the box and adds one row per route,
				// with IDs numbered from 0.
				this.staticRoutesPanel.Controls.Clear();

				if (value.Count == 0)
				{
					this.enableCheckBox.Checked = false;
					// A blank row is added so the editor never renders with no rows.
					this.AddStaticRoutePanel(null, 0);
				}
				else
				{
					this.enableCheckBox.Checked = true;
					int index = 0;
					foreach (StaticRouteInfo staticRouteInfo in value)
					{
						this.AddStaticRoutePanel(staticRouteInfo, index++);
					}
				}
			}

			#endregion

			#region Component model overrides

			/// <summary>
			/// Called by the ASP.NET page framework to notify server controls that use composition-based 
			/// implementation to create any child controls they contain in preparation for posting back or rendering.
			/// </summary>
			protected override void CreateChildControls()
			{
				var divEnabled = new Panel();
				this.Controls.Add(divEnabled);

				this.enableCheckBox = new CheckBox();
				this.enableCheckBox.Text = (string)this.AdvancedUserSettingsControl.GetLocalResourceObject("ApplyStaticRoutes");
				this.enableCheckBox.CssClass = "checkbox";
				divEnabled.Controls.Add(this.enableCheckBox);

				var divContainer = new Panel();
				divContainer.CssClass = "staticRoutesContainer";
				this.Controls.Add(divContainer);

				var divHeader = new Panel();
				divHeader.CssClass = "header column span-10 last";
				divContainer.Controls.Add(divHeader);

				Panel divHeaderItem;
				divHeaderItem = new Panel();
				divHeader.Controls.Add(divHeaderItem);
				divHeaderItem.CssClass = "column span-3";
				divHeaderItem.Controls.Add(new LiteralControl((string)this.AdvancedUserSettingsControl.GetLocalResourceObject("Destination")));

				divHeaderItem = new Panel();
				divHeader.Controls.Add(divHeaderItem);
				divHeaderItem.CssClass = "column span-3";
				divHeaderItem.Controls.Add(new LiteralControl((string)this.AdvancedUserSettingsControl.GetLocalResourceObject("NetworkMask")));

				divHeaderItem = new Panel();
				divHeader.Controls.Add(divHeaderItem);
				divHeaderItem.CssClass = "column span-2";
				divHeaderItem.Controls.Add(new LiteralControl((string)this.AdvancedUserSettingsControl.GetLocalResourceObject("Metric")));

				divHeaderItem = new Panel();
				divHeader.Controls.Add(divHeaderItem);
				divHeaderItem.CssClass = "column span-2 last";

				this.staticRoutesPanel = new Panel();
				this.staticRoutesPanel.CssClass = "column span-10 last";
				divContainer.Controls.Add(this.staticRoutesPanel);

				// Initially add one empty route panel.
				this.AddStaticRoutePanel(null, 0);

				var divAddLinkContainer = new Panel();
				divAddLinkContainer.CssClass = "column span-8 align-right";
				divContainer.Controls.Add(divAddLinkContainer);
				divAddLinkContainer.Controls.Add(new LiteralControl("&nbsp;"));
				this.addLink = new HyperLink();
				this.addLink.NavigateUrl = "javascript:{}";
				this.addLink.Text = global::Resources.Strings.Add;
				// The link starts hidden. The Enabled setter or
				// AdjustStaticRoutePanelsEnabledState shows it when the rows become editable.
				this.addLink.Style[HtmlTextWriterStyle.Display] = "none";
				divAddLinkContainer.Controls.Add(this.addLink);
			}

			/// <summary>
			/// Loads the client-state data that was previously saved to the view state for the server control.
			/// </summary>
			/// <param name="source">The client-state data that was previously saved for the server control.</param>
			protected override void LoadClientState(string source)
			{
				// The client state is a JSON array of the row indexes present in the browser. Rows
				// are recreated here with the same "SRPanel" + index IDs, so posted text box
				// values bind back to the right rows.
				this.EnsureChildControls();

				// Discards the rows built by CreateChildControls, including its initial empty row,
				// before rebuilding them from the client list.
				this.staticRoutesPanel.Controls.Clear();

				int addedPanelCount = 0;
				if (!string.IsNullOrEmpty(source))
				{
					try
					{
						var serializer = new JavaScriptSerializer();
						var indexes = serializer.Deserialize<ArrayList>(source);
						for (int i = 0; i < indexes.Count; ++i)
						{
							try
							{
								// Non-integer entries raise InvalidCastException and are skipped.
								// Only successfully added rows count toward the fallback below.
								var routeIndex = (int)indexes[i];
								this.AddStaticRoutePanel(null, routeIndex);
								++addedPanelCount;
							}
							catch (InvalidCastException)
							{
								// Just skip unexpected value.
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
						// Just do nothing, empty panel will be shown.
					}
					catch (InvalidOperationException)
					{
						// Just do nothing, empty panel will be shown.
					}
				}

				// The panel always holds at least one row, so the user has a row to fill in even
				// when the client list is empty or unreadable.
				if (addedPanelCount == 0)
				{
					this.AddStaticRoutePanel(null, 0);
				}
			}

			/// <summary>
			/// Builds the collection of information about client script that is needed to create
			/// a client-side instance of the control.
			/// </summary>
			/// <param name="descriptor">A <see cref="T:System.Web.UI.ScriptControlDescriptor"/> that describes a client-side script component.</param>
			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}

				base.BuildScriptDescriptor(descriptor);

				// Save initial value of the enable checkbox to set its attribute after postback.
				descriptor.AddProperty("initEnableCheckBoxChecked", this.enableCheckBox.Checked);
			}

			/// <summary>
			/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
			/// </summary>
			/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				// On the first request, SetStaticRoutes and the ApplyStaticRoutes setter set row
				// state themselves. After a postback, the rows rebuilt from client state must be
				// brought back in line with the posted checkbox.
				if (this.Page.IsPostBack)
				{
					this.AdjustStaticRoutePanelsEnabledState();
				}
			}

			/// <summary>
			/// Adds a new link row to the end of route list.
			/// </summary>
			/// <param name="staticRouteInfo">An object providing information about the value in new link row.</param>
			/// <param name="index">A numeric index of a new panel for a numeric suffix in new panel identifier.</param>
			private void AddStaticRoutePanel(StaticRouteInfo staticRouteInfo, int index)
			{
				var panel = new StaticRoutePanel(this.AdvancedUserSettingsControl);
				// The index becomes the row's ID suffix, which gives the child controls distinct
				// client IDs. Indexes from the client need not be consecutive.
				panel.ID = "SRPanel" + index.ToString(CultureInfo.InvariantCulture);

				if (staticRouteInfo != null)
				{
					panel.Value = staticRouteInfo;
				}

				// A new row is editable only if the whole panel is enabled and the "apply static
				// routes" box is checked.
				panel.Enabled = this.Enabled && this.enableCheckBox.Checked;

				this.staticRoutesPanel.Controls.Add(panel);
			}

			private void AdjustStaticRoutePanelsEnabledState()
			{
				this.EnsureChildControls();

				// When the panel is disabled by permission, the row state set by the Enabled
				// setter is kept. A checked box must not re-enable rows the user may not change.
				if (!this.Enabled)
				{
					return;
				}

				var enableCheckBoxChecked = this.enableCheckBox.Checked;
				foreach (StaticRoutePanel panel in this.staticRoutesPanel.Controls)
				{
					panel.Enabled = enableCheckBoxChecked;
				}

				// The add link is hidden through CSS display rather than Visible, so it is still
				// rendered and the client script can show it again.
				this.addLink.Style[HtmlTextWriterStyle.Display] = enableCheckBoxChecked ? string.Empty : "none";
			}
			#endregion
		}
		#endregion

		#region StaticRouteControl
		/// <summary>
		/// Describes the static route.
		/// </summary>
		[ValidationProperty("Value")]
		private class StaticRoutePanel : Panel, INamingContainer
		{
			private const double DestinationTextBoxWidth = 100;

			private const double MaskTextBoxWidth = 100;

			private const double MetricTextBoxWidth = 63;

			/// <summary>
			/// All route row validators share this group. The Save button sets no validation group,
			/// so it does not trigger them.
			/// </summary>
			private const string ValidationGroupName = "AdvSettings";

			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="StaticRoutePanel"/> class.
			/// </summary>
			/// <param name="advancedUserSettingsControl">A parent advanced settings page control.</param>
			public StaticRoutePanel(AdvancedUserSettingsControl advancedUserSettingsControl)
			{
				this.advancedUserSettingsControl = advancedUserSettingsControl;
			}
			#endregion

			#region Instance fields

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

			private HiddenField magicStringField;

			private HyperLink removeLink;
			#endregion

			#region Instance properties

			/// <summary>
			/// Gets or sets a value indicating whether the control is enabled.
			/// </summary>
			/// <returns><b>true</b> if the control is enabled; otherwise <c>false</c>.</returns>
			public override bool Enabled
			{
				get
				{
					// Reads the child directly without EnsureChildControls. It relies on OnInit
					// having already created the children.
					return this.destinationTextBox.Enabled;
				}

				set
				{
					// Toggling a row switches its text boxes, every validator and the remove link
					// together. A disabled row therefore never blocks validation.
					this.EnsureChildControls();

					this.destinationTextBox.Enabled = value;
					this.destinationRequiredValidator.Enabled = value;
					this.destinationIPValidator.Enabled = value;
					this.destinationCustomValidator.Enabled = value;

					this.maskTextBox.Enabled = value;
					this.maskRequiredValidator.Enabled = value;
					this.maskCustomValidator.Enabled = value;

					this.metricTextBox.Enabled = value;
					this.metricRequiredValidator.Enabled = value;
					this.metricRegExpValidator.Enabled = value;

					this.RemoveLinkVisible = value;
				}
			}

			/// <summary>
			/// Sets whether the remove link is visible.
			/// </summary>
			public bool RemoveLinkVisible
			{
				set
				{
					this.EnsureChildControls();

					this.removeLink.Style[HtmlTextWriterStyle.Display] = value ? string.Empty : "none";
				}
			}

			public StaticRouteInfo Value
			{
				get
				{
					this.EnsureChildControls();

					// Throws FormatException when any of the three boxes holds unparseable text.
					// GetStaticRoutes relies on this to skip such rows.
					return new StaticRouteInfo
					{
						Destination = IPAddress.Parse(this.destinationTextBox.Text),
						Mask = IPAddress.Parse(this.maskTextBox.Text),
						Metric = int.Parse(this.metricTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture),
						MagicString = this.magicStringField.Value
					};
				}

				set
				{
					this.EnsureChildControls();

					// A null Destination or Mask leaves the current box text unchanged instead of
					// clearing it.
					if (value.Destination != null)
					{
						this.destinationTextBox.Text = value.Destination.ToString();
					}
					if (value.Mask != null)
					{
						this.maskTextBox.Text = value.Mask.ToString();
					}
					this.metricTextBox.Text = value.Metric.ToString(CultureInfo.InvariantCulture);
					this.magicStringField.Value = value.MagicString;
				}
			}
			#endregion

			#region Component model overrides

			/// <summary>
			/// Adds HTML attributes and styles that need to be rendered to the specified <see cref="T:System.Web.UI.HtmlTextWriter"/>
			/// object. This method is used primarily by control developers.
			/// </summary>
			/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that represents the 
			/// output stream to render HTML content on the client.</param>
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				// The panel itself is always rendered as enabled;
				// the disabled state is applied to its child controls only.
				var enabled = this.Enabled;
				if (!enabled)
				{
					// This setter also re-enables every child control and validator. The matching
					// reset in finally disables them again, so the net child state is unchanged
					// after rendering.
					this.Enabled = true;
				}
				try
				{
					base.AddAttributesToRender(writer);
				}
				finally
				{
					if (!enabled)
					{
						this.Enabled = false;
					}
				}
			}

			/// <summary>
			/// Called by the ASP.NET page framework to notify server controls that use composition-based 
			/// implementation to create any child controls they contain in preparation for posting back or rendering.
			/// </summary>
			protected override void CreateChildControls()
			{
				this.CssClass = "staticRoutePanel column span-10 last";

				var subPanel = new Panel();
				this.Controls.Add(subPanel);

				subPanel.CssClass = "column span-3";

				this.destinationTextBox = new TextBox();
				this.destinationTextBox.ID = "DestinationTextBox";
				this.destinationTextBox.CssClass = "textBox";
				this.destinationTextBox.Width = new Unit(DestinationTextBoxWidth, UnitType.Pixel);
				subPanel.Controls.Add(this.destinationTextBox);

				this.destinationRequiredValidator = new RequiredValidator();
				this.destinationRequiredValidator.ID = "DestinationRVal";
				this.destinationRequiredValidator.ControlToValidate = this.destinationTextBox.ID;
				this.destinationRequiredValidator.ErrorMessage = global::Resources.Strings.UnspecifiedValue;
				this.destinationRequiredValidator.Display = ValidatorDisplay.None;
				this.destinationRequiredValidator.SetFocusOnError = true;
				this.destinationRequiredValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.destinationRequiredValidator);

				var valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "DestinationRValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.destinationRequiredValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterDestination");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				this.destinationIPValidator = new CustomValidator();
				this.destinationIPValidator.ID = "DestinationIPValidator";
				this.destinationIPValidator.ControlToValidate = this.destinationTextBox.ID;
				this.destinationIPValidator.ErrorMessage = (string)this.advancedUserSettingsControl.GetLocalResourceObject("InvalidAddress");
				this.destinationIPValidator.Display = ValidatorDisplay.None;
				this.destinationIPValidator.SetFocusOnError = true;
				this.destinationIPValidator.ClientValidationFunction = "Daldalio.Adaxes.CustomValidator._validateIPAddress";
				this.destinationIPValidator.ServerValidate += AdvancedUserSettingsControl.IpValidator_ServerValidate;
				this.destinationIPValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.destinationIPValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "DestinationIPValidatorEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.destinationIPValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterValidIPAddress");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				subPanel = new Panel();
				subPanel.CssClass = "column span-3";
				this.Controls.Add(subPanel);

				this.maskTextBox = new TextBox();
				this.maskTextBox.ID = "MaskTextBox";
				this.maskTextBox.CssClass = "textBox";
				this.maskTextBox.Width = new Unit(MaskTextBoxWidth, UnitType.Pixel);
				subPanel.Controls.Add(this.maskTextBox);

				this.maskRequiredValidator = new RequiredValidator();
				this.maskRequiredValidator.ID = "MaskRVal";
				this.maskRequiredValidator.ControlToValidate = this.maskTextBox.ID;
				this.maskRequiredValidator.ErrorMessage = global::Resources.Strings.UnspecifiedValue;
				this.maskRequiredValidator.Display = ValidatorDisplay.None;
				this.maskRequiredValidator.SetFocusOnError = true;
				this.maskRequiredValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.maskRequiredValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "MaskRValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.maskRequiredValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterMask");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				this.maskCustomValidator = new CustomValidator();
				this.maskCustomValidator.ID = "MaskCVal";
				this.maskCustomValidator.ControlToValidate = this.maskTextBox.ID;
				this.maskCustomValidator.ErrorMessage = (string)this.advancedUserSettingsControl.GetLocalResourceObject("InvalidMask");
				this.maskCustomValidator.Display = ValidatorDisplay.None;
				this.maskCustomValidator.SetFocusOnError = true;
				this.maskCustomValidator.ServerValidate += MaskCustomValidator_ServerValidate;
				this.maskCustomValidator.ClientValidationFunction = "Daldalio.Adaxes._StaticRoutePanel._validateNetworkMask";
				this.maskCustomValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.maskCustomValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "MaskCValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.maskCustomValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterValidMask");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				subPanel = new Panel();
				this.Controls.Add(subPanel);

				subPanel.CssClass = "column span-2";

				this.metricTextBox = new TextBox();
				this.metricTextBox.ID = "MetricTextBox";
				this.metricTextBox.CssClass = "textBox";
				this.metricTextBox.Width = new Unit(MetricTextBoxWidth, UnitType.Pixel);
				subPanel.Controls.Add(this.metricTextBox);

				this.metricRequiredValidator = new RequiredValidator();
				this.metricRequiredValidator.ID = "MetricRVal";
				this.metricRequiredValidator.ControlToValidate = this.metricTextBox.ID;
				this.metricRequiredValidator.ErrorMessage = global::Resources.Strings.UnspecifiedValue;
				this.metricRequiredValidator.Display = ValidatorDisplay.None;
				this.metricRequiredValidator.SetFocusOnError = true;
				this.metricRequiredValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.metricRequiredValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "MetricRValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.metricRequiredValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterMetric");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				this.metricRegExpValidator = new RegExpValidator();
				this.metricRegExpValidator.ID = "MetricRegExpVal";
				this.metricRegExpValidator.ControlToValidate = this.metricTextBox.ID;
				this.metricRegExpValidator.ErrorMessage = (string)this.advancedUserSettingsControl.GetLocalResourceObject("InvalidMetric");
				this.metricRegExpValidator.Display = ValidatorDisplay.None;
				this.metricRegExpValidator.SetFocusOnError = true;
				this.metricRegExpValidator.ValidationExpression = "\\d+";
				this.metricRegExpValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.metricRegExpValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "MetricRegExpValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.metricRegExpValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("EnterValidInteger");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				subPanel = new Panel();
				this.Controls.Add(subPanel);

				subPanel.CssClass = "remove column span-2 last";

				this.removeLink = new HyperLink();
				subPanel.Controls.Add(this.removeLink);
				this.removeLink.NavigateUrl = "javascript:{}";

				var removeImage = new Image();
				removeImage.ImageUrl = CommonImages.BuildImageUrl("delete.red.png");
				removeImage.Width = new Unit(9, UnitType.Pixel);
				removeImage.Height = new Unit(9, UnitType.Pixel);
				removeImage.AlternateText = global::Resources.Strings.Remove;

				this.removeLink.Controls.Add(removeImage);

				// Cross-field validation should be done at the end!
				this.destinationCustomValidator = new DestinationValidator();
				this.destinationCustomValidator.ID = "DestinationCVal";
				this.destinationCustomValidator.ControlToValidate = this.destinationTextBox.ID;
				this.destinationCustomValidator.ErrorMessage = (string)this.advancedUserSettingsControl.GetLocalResourceObject("InvalidAddress");
				this.destinationCustomValidator.Display = ValidatorDisplay.None;
				this.destinationCustomValidator.SetFocusOnError = true;
				// The ID is local to this row. DestinationValidator resolves it through the row's
				// naming container, both when building client parameters and in server validation.
				this.destinationCustomValidator.MaskTextBoxID = this.maskTextBox.ID;
				this.destinationCustomValidator.ValidationGroup = ValidationGroupName;
				subPanel.Controls.Add(this.destinationCustomValidator);

				valueTemplateRequiredValidatorExt = new ValidatorCalloutExtender();
				valueTemplateRequiredValidatorExt.ID = "DestinationCValEx";
				valueTemplateRequiredValidatorExt.TargetControlID = this.destinationCustomValidator.ID;
				valueTemplateRequiredValidatorExt.ErrorDescription = (string)this.advancedUserSettingsControl.GetLocalResourceObject("DestinationAddressInvalid");
				subPanel.Controls.Add(valueTemplateRequiredValidatorExt);

				// Special field for the static route magic string.
				this.magicStringField = new HiddenField();
				this.magicStringField.ID = "MStrField";
				this.Controls.Add(this.magicStringField);
			}

			/// <summary>
			/// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
			/// </summary>
			/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);

				// Children are created at Init so that their IDs exist before posted values and
				// view state are applied to them.
				this.EnsureChildControls();
			}
			#endregion

			#region Static members

			private static void MaskCustomValidator_ServerValidate(object source, ServerValidateEventArgs args)
			{
				try
				{
					// IPv6 text also parses, in which case the contiguity check runs over all 16
					// bytes.
					var maskAddress = IPAddress.Parse(args.Value);
					var maskBytes = maskAddress.GetAddressBytes();

					// 11110000 check
					if ((maskBytes[0] & 0xF0) == 0)
					{
						args.IsValid = false;
						return;
					}

					// xxxx1010101 check
					bool isZeroFound = false;
					for (int i = 0; i < maskBytes.Length; i++)
					{
						for (int j = 7; j >= 0; j--)
						{
							if ((maskBytes[i] >> j & 1) == 0)
							{
								isZeroFound = true;
							}
							else
							{
								if (isZeroFound)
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
			#endregion
		}
		#endregion

		#region DestinationValidator class
		/// <summary>
		/// Describes the destination parameters validator.
		/// </summary>
		private class DestinationValidator : BaseValidator
		{
			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="DestinationValidator"/> class.
			/// </summary>
			public DestinationValidator()
			{
			}
			#endregion

			#region Instance properties

			/// <summary>
			/// Gets or sets the ID of the mask text box that is validated together with the destination.
			/// </summary>
			/// <returns>The ID of the mask text box.</returns>
			public string MaskTextBoxID
			{
				get
				{
					return this.ViewStateAccessor.GetValue<string>("MaskTextBoxID", string.Empty);
				}

				set
				{
					this.ViewStateAccessor.SetValue<string>("MaskTextBoxID", value);
				}
			}

			/// <summary>
			/// Gets the client-side script function that is used to perform client-side validation.
			/// </summary>
			/// <returns>The name of the client-side JavaScript function that should be called to perform
			/// client-side validation.</returns>
			protected override string ClientScriptValidationFunction
			{
				get
				{
					return "Daldalio.Adaxes._StaticRoutePanel._validateDestinationValid";
				}
			}
			#endregion

			#region Instance methods

			/// <summary>
			/// Adds validator specific parameter to the specified dictionary as name-value pair.
			/// Used to initialize client-side script that performs client-side validation. 
			/// Validator specific parameters must be added only.
			/// </summary>
			/// <param name="initParameters">The collection to add validator specific parameters to.</param> 
			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}

				base.AddClientScriptParameters(initParameters);

				// FindControl resolves the mask box within the same route row, which is an
				// INamingContainer. The client script receives that box's ClientID as
				// "masktextbox" so it can apply the same destination/mask rule in the browser.
				Control control = this.NamingContainer.FindControl(this.MaskTextBoxID);
				initParameters.Add("masktextbox", control.ClientID);
			}

			/// <summary>
			/// When overridden in an inherited class, determines whether the validation check succeeds
			/// or fails.
			/// </summary>
			/// <returns><b>true</b> if the validation check succeeds; <c>false</c> otherwise.</returns>
			protected override bool EvaluateIsValid()
			{
				try
				{
					// Both values are read from the same naming container, so MaskTextBoxID must
					// be the mask box of the same route row. An unparseable value in either box
					// makes the row invalid through the FormatException handler.
					string destinationAddress = this.GetControlValidationValue(this.ControlToValidate);
					string maskAddress = this.GetControlValidationValue(this.MaskTextBoxID);

					byte[] destinationBytes = IPAddress.Parse(destinationAddress).GetAddressBytes();
					byte[] maskBytes = IPAddress.Parse(maskAddress).GetAddressBytes();

					// An IPv4 destination with an IPv6 mask, or the reverse, yields byte arrays of
					// different length and is rejected before the bitwise comparison.
					if (destinationBytes.Length != maskBytes.Length)
					{
						return false;
					}

					for (int i = 0; i < destinationBytes.Length; i++)
					{
						if ((destinationBytes[i] | maskBytes[i]) != maskBytes[i])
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
			#endregion
		}
		#endregion
		#endregion
	}
}

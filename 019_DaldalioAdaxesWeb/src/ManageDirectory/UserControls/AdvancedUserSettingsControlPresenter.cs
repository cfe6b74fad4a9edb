/*
 * Loads a user's terminal-services and dial-in settings into an IAdvancedUserSettingsControl and
 * writes the edited values back. LoadView runs from the view's Load event, set up by the base
 * class. It fills each section and records in the view's CanChange flags whether the matching
 * attributes may be modified. View_Save reads those same flags: each Save method adds
 * PropertyModification entries only for the sections it may change, and all entries are then
 * applied in one AdsiHelper.ModifyObject call. Cancel and a successful save both go back through
 * RedirectToOriginalPage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Controls presentation of an IAdvancedUserSettingsControl user control.
	/// </summary>
	public class AdvancedUserSettingsControlPresenter : DirectoryObjectControlPresenter
	{
		/// <summary>Service type that indicates a callback request.</summary>
		private const int msRADIUSServiceTypeCallbackConst = 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedUserSettingsControlPresenter"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IAdvancedUserSettingsControl"/> instance.</param>
		public AdvancedUserSettingsControlPresenter(IAdvancedUserSettingsControl view)
			: base(view)
		{
			// The base constructor already hooks the view's Load event to LoadView; this class
			// only adds handlers for the Save and Cancel buttons.
			View.Save += View_Save;
			View.Cancel += View_Cancel;
		}

		/// <summary>
		/// These are the attributes the page must fetch before the Load methods can read them. Each
		/// name here is also checked with CanPropertyBeModified and written by a
		/// PropertyModification further down.
		/// </summary>
		internal static readonly string[] RequiredProperties = new string[] {
			"userParameters",
			"msNPAllowDialin",
			"msNPCallingStationID", "msNPSavedCallingStationID",
			"msRADIUSCallbackNumber", "msRADIUSFramedIPAddress",
			"msRADIUSFramedRoute", "msRADIUSServiceType",
			"msRASSavedCallbackNumber", "msRASSavedFramedIPAddress", "msRASSavedFramedRoute"
		};

		/// <summary>
		/// Assists in building a collection of names of properties
		/// that must be fetched from the target directory object.
		/// </summary>
		/// <param name="requiredProperties">A collection of names of properties
		/// to which required property names should be added.</param>
		/// <remarks>Should be called for all controls added to the current page
		/// before the page requires the target object info.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="requiredProperties"/> is <see langword="null"/>.</exception>
		public override void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			base.AddRequiredProperties(requiredProperties);

			// UnionWith ignores names already added by the base class or by other controls on the
			// page, so the shared set holds each attribute once.
			requiredProperties.UnionWith(RequiredProperties);
		}

		/// <summary>
		/// Performs the operations required to set the view up.
		/// </summary>
		/// <exception cref="InvalidOperationException">Some required property is absent
		/// from <see cref="IDirectoryObjectControl.TargetObject"/>.</exception>
		protected override void LoadView()
		{
			base.LoadView();

			// When the target object is unavailable, an error is shown and the control is hidden.
			// None of the sections are loaded in that case.
			if (View.TargetObject == null)
			{
				OperationResult result = new OperationResult(
					Strings.ObjectUnavailable, OperationResultType.Error);
				View.Page.DisplayResult(result);
				View.Visible = false;
			}
			else
			{
				// A single permission check on userParameters enables the four sections together,
				// because SaveUserParamsAttributeSections writes all of their fields into that one
				// attribute value.
				bool canUserParameterBeModified = View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("userParameters");
				this.LoadEnvironmentSection(canUserParameterBeModified);
				this.LoadSessionSection(canUserParameterBeModified);
				this.LoadRemoteControlSection(canUserParameterBeModified);
				this.LoadTerminalServicesProfileSection(canUserParameterBeModified);

				this.LoadDialInSection();
			}
		}

		/// <summary>
		/// Associated user control.
		/// </summary>
		protected new IAdvancedUserSettingsControl View
		{
			get { return (IAdvancedUserSettingsControl)base.View; }
		}

		/// <summary>
		/// Loads the 'Environment' section.
		/// </summary>
		/// <param name="canUserParameterBeModified">true to enable the section; false to disable it.</param>
		private void LoadEnvironmentSection(bool canUserParameterBeModified)
		{
			View.CanChangeEnvironmentSection = canUserParameterBeModified;
			// Values come from the object on the first request. On a postback the view keeps what
			// the user entered, unless the section is read-only; then it is reloaded so the
			// display matches the stored data.
			if (!View.Page.IsPostBack || !canUserParameterBeModified)
			{
				IADsTSUserEx adsiTermSrvUser = (IADsTSUserEx)View.TargetObject.AdmObject;
				View.TerminalServicesInitialProgram = adsiTermSrvUser.TerminalServicesInitialProgram;
				View.TerminalServicesWorkDirectory = adsiTermSrvUser.TerminalServicesWorkDirectory;
				// The stored flags are integers, and any nonzero value shows as checked. On save
				// they are written back as 1 or 0.
				View.ConnectClientDrivesAtLogon = (adsiTermSrvUser.ConnectClientDrivesAtLogon != 0);
				View.ConnectClientPrintersAtLogon = (adsiTermSrvUser.ConnectClientPrintersAtLogon != 0);
				View.DefaultToMainPrinter = (adsiTermSrvUser.DefaultToMainPrinter != 0);
			}
		}

		/// <summary>
		/// Loads the 'Sessions' section.
		/// </summary>
		/// <param name="canUserParameterBeModified">true to enable the section; false to disable it.</param>
		private void LoadSessionSection(bool canUserParameterBeModified)
		{
			View.CanChangeSessionSection = canUserParameterBeModified;
			if (!View.Page.IsPostBack || !canUserParameterBeModified)
			{
				IADsTSUserEx adsiTermSrvUser = (IADsTSUserEx)View.TargetObject.AdmObject;
				View.MaxDisconnectionTime = adsiTermSrvUser.MaxDisconnectionTime;
				View.MaxConnectionTime = adsiTermSrvUser.MaxConnectionTime;
				View.MaxIdleTime = adsiTermSrvUser.MaxIdleTime;
				// These casts take the stored integers as values of the view's enums; on save they
				// are cast back to Int32.
				View.BrokenConnectionAction = (BrokenConnectionAction)adsiTermSrvUser.BrokenConnectionAction;
				View.ReconnectionAction = (ReconnectionAction)adsiTermSrvUser.ReconnectionAction;
			}
		}

		/// <summary>
		/// Loads the 'Remote Control' section.
		/// </summary>
		/// <param name="canUserParameterBeModified">true to enable the section; false to disable it.</param>
		private void LoadRemoteControlSection(bool canUserParameterBeModified)
		{
			View.CanChangeRemoteControlSection = canUserParameterBeModified;
			if (!View.Page.IsPostBack || !canUserParameterBeModified)
			{
				IADsTSUserEx adsiTermSrvUser = (IADsTSUserEx)View.TargetObject.AdmObject;
				// The integer is wrapped in RemoteControlSettings, and
				// SaveUserParamsAttributeSections turns it back with ToInt32.
				View.RemoteControlSettings = new RemoteControlSettings(adsiTermSrvUser.EnableRemoteControl);
			}
		}

		/// <summary>
		/// Loads the 'Terminal Services Profile' section.
		/// </summary>
		/// <param name="canUserParameterBeModified">true to enable the section; false to disable it.</param>
		private void LoadTerminalServicesProfileSection(bool canUserParameterBeModified)
		{
			View.CanChangeTerminalServicesProfileSection = canUserParameterBeModified;
			if (!View.Page.IsPostBack || !canUserParameterBeModified)
			{
				IADsTSUserEx adsiTermSrvUser = (IADsTSUserEx)View.TargetObject.AdmObject;
				View.TerminalServicesProfilePath = adsiTermSrvUser.TerminalServicesProfilePath;
				View.TerminalServicesHomeDrive = adsiTermSrvUser.TerminalServicesHomeDrive;
				View.TerminalServicesHomeDirectory = adsiTermSrvUser.TerminalServicesHomeDirectory;
				View.AllowLogon = (adsiTermSrvUser.AllowLogon != 0);
			}
		}

		/// <summary>
		/// Loads the 'Dial-in' section.
		/// </summary>
		private void LoadDialInSection()
		{
			// Unlike the userParameters sections, each dial-in part checks permissions on its own
			// attributes, so some parts can be editable while others are read-only.
			this.LoadRemoteAccessPermission();
			this.LoadCallerId();
			this.LoadCallbackOptions();
			this.StaticIPAddress();
			this.LoadStaticRoutes();
		}

		/// <summary>
		/// Loads the remote access permission.
		/// </summary>
		private void LoadRemoteAccessPermission()
		{
			View.CanChangeRemoteAccessPermission = View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msNPAllowDialin");
			if (!View.Page.IsPostBack || !View.CanChangeRemoteAccessPermission)
			{
				bool[] values = View.TargetObject.GetPropertyValues<bool>("msNPAllowDialin");
				// With no msNPAllowDialin value the qualifier is ThroughRemoteAccessPolicy. A
				// stored true gives AllowAccess and false gives DenyAccess, and
				// SaveRemoteAccessPermission maps these back the same way.
				DialInRemoteAccessQualifier dialInQualifier = DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy;
				if (values != null && values.Length > 0)
				{
					dialInQualifier = values[0] ? DialInRemoteAccessQualifier.AllowAccess : DialInRemoteAccessQualifier.DenyAccess;
				}
				View.DialInRemoteAccessQualifier = dialInQualifier;
			}
		}

		/// <summary>
		/// Loads the caller ID.
		/// </summary>
		private void LoadCallerId()
		{
			View.CanChangeCallerId =
				View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msNPCallingStationID")
				&& View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msNPSavedCallingStationID");
			if (!View.Page.IsPostBack || !View.CanChangeCallerId)
			{
				string callerIdMain = View.TargetObject.GetPropertyValue<string>("msNPCallingStationID");
				string callerIdSaved = View.TargetObject.GetPropertyValue<string>("msNPSavedCallingStationID");
				// A nonempty main caller ID turns verification on and shows that number. Otherwise
				// verification is off and the saved number is shown, so a number that SaveCallerId
				// kept in the saved attribute reappears in the field.
				if (!String.IsNullOrEmpty(callerIdMain))
				{
					View.VerifyCallerId = true;
					View.CallerId = callerIdMain;
				}
				else
				{
					View.VerifyCallerId = false;
					View.CallerId = callerIdSaved;
				}
			}
		}

		/// <summary>
		/// Loads the callback options.
		/// </summary>
		private void LoadCallbackOptions()
		{
			View.CanChangeCallbackOptions =
				View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRADIUSCallbackNumber")
				&& View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRASSavedCallbackNumber")
				&& View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRADIUSServiceType");
			if (!View.Page.IsPostBack || !View.CanChangeCallbackOptions)
			{
				int serviceType = View.TargetObject.GetPropertyValue<int>("msRADIUSServiceType");
				string callbackCaller = View.TargetObject.GetPropertyValue<string>("msRADIUSCallbackNumber");
				string callerIdSavedCallbackNumber = View.TargetObject.GetPropertyValue<string>("msRASSavedCallbackNumber");
				// The main callback number is shown when present; otherwise the saved one fills
				// the field.
				if (!String.IsNullOrEmpty(callbackCaller))
				{
					View.CallbackCaller = callbackCaller;
				}
				else
				{
					View.CallbackCaller = callerIdSavedCallbackNumber;
				}
				// Service type 4 with a main callback number gives Always, and 4 without one gives
				// SetByCaller. Any other service type gives NoCallback, whatever numbers are
				// stored.
				if (serviceType == msRADIUSServiceTypeCallbackConst)
				{
					if (!String.IsNullOrEmpty(callbackCaller))
					{
						View.CallbackOptions = CallbackOption.Always;
						return;
					}
					View.CallbackOptions = CallbackOption.SetByCaller;
					return;
				}
				View.CallbackOptions = CallbackOption.NoCallback;
			}
		}

		/// <summary>
		/// Loads the static IP address.
		/// </summary>
		private void StaticIPAddress()
		{
			View.CanChangeStaticIP =
				View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRADIUSFramedIPAddress")
				&& View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRASSavedFramedIPAddress");
			if (!View.Page.IsPostBack || !View.CanChangeStaticIP)
			{
				int framedIPAddressMain = View.TargetObject.GetPropertyValue<int>("msRADIUSFramedIPAddress");
				int framedIPAddressSaved = View.TargetObject.GetPropertyValue<int>("msRASSavedFramedIPAddress");
				framedIPAddressMain = System.Net.IPAddress.HostToNetworkOrder(framedIPAddressMain);
				framedIPAddressSaved = System.Net.IPAddress.HostToNetworkOrder(framedIPAddressSaved);
				// A zero main address means no static IP is assigned; the saved address is still
				// shown so it can be re-enabled.
				if (framedIPAddressMain != 0)
				{
					View.AssignStaticIPAddress = true;
					View.StaticIPAddress = new System.Net.IPAddress((long)(uint)framedIPAddressMain);
				}
				else
				{
					View.AssignStaticIPAddress = false;
					View.StaticIPAddress = new System.Net.IPAddress((long)(uint)framedIPAddressSaved);
				}
			}
		}

		/// <summary>
		/// Loads the static routes.
		/// </summary>
		private void LoadStaticRoutes()
		{
			View.CanChangeStaticRoutes =
				View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRADIUSFramedRoute")
				&& View.TargetObject.AllowedOperationsInfo.CanPropertyBeModified("msRASSavedFramedRoute");
			if (!View.Page.IsPostBack || !View.CanChangeStaticRoutes)
			{
				string[] values;

				string[] routesFramed = View.TargetObject.GetPropertyValues<string>("msRADIUSFramedRoute");
				// Routes in the main attribute turn ApplyStaticRoutes on. When there are none, the
				// saved routes are shown and ApplyStaticRoutes is not changed here.
				if (routesFramed != null && routesFramed.Length > 0)
				{
					values = routesFramed;
					View.ApplyStaticRoutes = true;
				}
				else
				{
					values = View.TargetObject.GetPropertyValues<string>("msRASSavedFramedRoute");
				}

				if (values != null)
				{
					List<StaticRouteInfo> staticRoutes = new List<StaticRouteInfo>(values.Length);
					for (int i = 0; i < values.Length; ++i)
					{
						try
						{
							// Entries that StaticRouteInfo.Parse rejects are dropped from the
							// list. A later save therefore writes back only the routes that
							// parsed.
							staticRoutes.Add(StaticRouteInfo.Parse(values[i]));
						}
						catch (FormatException)
						{
							// skip invalid route
						}
					}
					View.SetStaticRoutes(staticRoutes);
				}
			}
		}

		/// <summary>
		/// Saves user settings.
		/// </summary>
		/// <exception cref="DirectoryComException">Operation error.</exception>
		private void View_Save(object sender, EventArgs e)
		{
			// An invalid page saves nothing; the validators' messages stay on the page.
			if (!View.Page.IsValid)
			{
				return;
			}

			List<PropertyModification> modifications = new List<PropertyModification>();

			// Each Save method checks the CanChange flag that LoadView set during this request, so
			// a section the user may not modify adds no entries.
			this.SaveUserParamsAttributeSections(modifications);
			this.SaveRemoteAccessPermission(modifications);

			this.SaveCallerId(modifications);
			this.SaveCallbackOptions(modifications);
			this.SaveStaticIPAddress(modifications);
			this.SaveStaticRoutes(modifications);

			// When nothing may be changed, no directory call is made, no result is shown and the
			// page does not redirect.
			if (modifications.Count == 0)
			{
				return;
			}
			string newObjectPath;
			// The path returned by ModifyObject is passed as the "path" value of the redirect, and
			// the redirect happens for any result other than Error.
			OperationResult saveResult = AdsiHelper.ModifyObject(View.TargetObject.AdmObject, modifications, out newObjectPath);
			View.Page.DisplayResult(saveResult);
			if (saveResult.ResultType != OperationResultType.Error)
			{
				this.RedirectToOriginalPage("path", newObjectPath);
			}
		}

		private void SaveUserParamsAttributeSections(List<PropertyModification> modifications)
		{
			// The method starts from the object's current userParameters value and overwrites each
			// field the view shows. It then writes the whole value back as a single modification.
			if (View.CanChangeEnvironmentSection
				&& View.CanChangeRemoteControlSection
				&& View.CanChangeSessionSection
				&& View.CanChangeTerminalServicesProfileSection)
			{
				UserParamsValue userParams = UserParamsValue.CreateFromLdapValue(
					View.TargetObject.GetPropertyValue<object>("userParameters"));

				userParams.AllowLogon = View.AllowLogon ? 1 : 0;
				userParams.InitialProgram = View.TerminalServicesInitialProgram;
				userParams.WorkDirectory = View.TerminalServicesWorkDirectory;
				userParams.ConnectClientDrivesAtLogon = View.ConnectClientDrivesAtLogon ? 1 : 0;
				userParams.ConnectClientPrintersAtLogon = View.ConnectClientPrintersAtLogon ? 1 : 0;
				userParams.DefaultToMainPrinter = View.DefaultToMainPrinter ? 1 : 0;

				userParams.MaxDisconnectionTime = View.MaxDisconnectionTime;
				userParams.MaxConnectionTime = View.MaxConnectionTime;
				userParams.MaxIdleTime = View.MaxIdleTime;
				userParams.BrokenConnectionAction = (Int32)View.BrokenConnectionAction;
				userParams.ReconnectionAction = (Int32)View.ReconnectionAction;
				userParams.EnableRemoteControl = View.RemoteControlSettings.ToInt32();
				userParams.HomeDirectory = View.TerminalServicesHomeDirectory;
				userParams.HomeDrive = View.TerminalServicesHomeDrive;
				userParams.ProfilePath = View.TerminalServicesProfilePath;

				PropertyModification modification = new PropertyModification("userParameters", userParams.ToLdapValue());
				modifications.Add(modification);
			}
		}

		private void SaveRemoteAccessPermission(List<PropertyModification> modifications)
		{
			if (View.CanChangeRemoteAccessPermission)
			{
				// ThroughRemoteAccessPolicy writes msNPAllowDialin with no value, which
				// LoadRemoteAccessPermission reads back as ThroughRemoteAccessPolicy.
				if (View.DialInRemoteAccessQualifier == DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy)
				{
					modifications.Add(new PropertyModification("msNPAllowDialin"));
				}
				else
				{
					bool allowDialin = (View.DialInRemoteAccessQualifier == DialInRemoteAccessQualifier.AllowAccess);
					modifications.Add(new PropertyModification("msNPAllowDialin", allowDialin));
				}
			}
		}

		private void SaveCallerId(List<PropertyModification> modifications)
		{
			if (View.CanChangeCallerId)
			{
				// With verification on, the number goes into both the main and the saved
				// attribute. With it off, the main attribute gets no value and the saved one keeps
				// the number, unless the field is empty; LoadCallerId then shows it again with
				// verification unchecked.
				if (View.VerifyCallerId)
				{
					modifications.Add(new PropertyModification("msNPCallingStationID", View.CallerId));
					modifications.Add(new PropertyModification("msNPSavedCallingStationID", View.CallerId));
				}
				else
				{
					modifications.Add(new PropertyModification("msNPCallingStationID"));
					if (String.IsNullOrEmpty(View.CallerId))
					{
						modifications.Add(new PropertyModification("msNPSavedCallingStationID"));
					}
					else
					{
						modifications.Add(new PropertyModification("msNPSavedCallingStationID", View.CallerId));
					}
				}
			}
		}

		private void SaveCallbackOptions(List<PropertyModification> modifications)
		{
			if (View.CanChangeCallbackOptions)
			{
				// NoCallback writes the service type with no value. Any other option writes 4, the
				// value LoadCallbackOptions tests for.
				if (View.CallbackOptions == CallbackOption.NoCallback)
				{
					modifications.Add(new PropertyModification("msRADIUSServiceType"));
				}
				else
				{
					modifications.Add(new PropertyModification("msRADIUSServiceType", msRADIUSServiceTypeCallbackConst));
					// Always writes the number to both attributes. SetByCaller clears only the
					// main number, so the saved one still fills the field on the next load.
					if (View.CallbackOptions == CallbackOption.Always)
					{
						modifications.Add(new PropertyModification("msRADIUSCallbackNumber", View.CallbackCaller));
						modifications.Add(new PropertyModification("msRASSavedCallbackNumber", View.CallbackCaller));
					}
					else
					{
						modifications.Add(new PropertyModification("msRADIUSCallbackNumber"));
					}
				}
			}
		}

		private void SaveStaticIPAddress(List<PropertyModification> modifications)
		{
			if (View.CanChangeStaticIP)
			{
				if (View.AssignStaticIPAddress && View.StaticIPAddress != null)
				{
					byte[] ipBytes = View.StaticIPAddress.GetAddressBytes();
					int ipValue = BitConverter.ToInt32(ipBytes, 0);
					ipValue = System.Net.IPAddress.NetworkToHostOrder(ipValue);
					modifications.Add(new PropertyModification("msRADIUSFramedIPAddress", ipValue));
					modifications.Add(new PropertyModification("msRASSavedFramedIPAddress", ipValue));
				}
				else
				{
					// When no static IP is assigned, only the main attribute is written with no
					// value, and the saved address is left unchanged.
					modifications.Add(new PropertyModification("msRADIUSFramedIPAddress"));
				}
			}
		}

		private void SaveStaticRoutes(List<PropertyModification> modifications)
		{
			if (View.CanChangeStaticRoutes)
			{
				ICollection<StaticRouteInfo> staticRoutes = View.GetStaticRoutes();
				// An empty route list writes both route attributes with no value.
				if (staticRoutes.Count == 0)
				{
					modifications.Add(new PropertyModification("msRADIUSFramedRoute"));
					modifications.Add(new PropertyModification("msRASSavedFramedRoute"));
				}
				else
				{
					List<object> arrayList = new List<object>(staticRoutes.Count);
					foreach (StaticRouteInfo info in staticRoutes)
					{
						// Each route is stored as its ToString text, which LoadStaticRoutes parses
						// back with StaticRouteInfo.Parse.
						arrayList.Add(info.ToString());
					}
					// Applied routes go to both attributes. Otherwise the main attribute gets no
					// value and the saved one keeps the list, which LoadStaticRoutes then shows
					// with ApplyStaticRoutes unchanged.
					if (View.ApplyStaticRoutes)
					{
						modifications.Add(new PropertyModification("msRADIUSFramedRoute", arrayList.ToArray()));
						modifications.Add(new PropertyModification("msRASSavedFramedRoute", arrayList.ToArray()));
					}
					else
					{
						modifications.Add(new PropertyModification("msRADIUSFramedRoute"));
						modifications.Add(new PropertyModification("msRASSavedFramedRoute", arrayList.ToArray()));
					}
				}
			}
		}

		private void View_Cancel(object sender, EventArgs e)
		{
			// Cancel returns to the original page without building or applying any modifications.
			this.RedirectToOriginalPage();
		}
	}
}

/*
 * Shows and saves a user's terminal services and dial-in settings. Load reads the properties the
 * current user may modify and sorts that list so it can be binary-searched. Each section then sets
 * its CanChange flag on the view from that list and fills its fields from the directory object. On
 * postback, editable sections skip reloading so the values posted by the user survive, while
 * read-only sections are refreshed from the directory. Save reads those CanChange flags, gathers
 * the changed attributes into one dictionary, and applies them in a single modify call, then shows
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Utils;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class AdvancedUserSettingsPagePresenter : DirectoryObjectPagePresenter<IAdvancedUserSettingsPage>
	{
		/// <summary>
		/// Value of msRADIUSServiceType that this presenter writes when callback is enabled and
		/// compares against on load; any other stored value loads as no callback.
		/// </summary>
		private const int msRADIUSServiceTypeCallbackConst = 4;

		public AdvancedUserSettingsPagePresenter(IAdvancedUserSettingsPage view) : base(view)
		{
		}

		public override void Load()
		{
			base.Load();
			IAdmAllowedOperationsInfo objectOps = (IAdmAllowedOperationsInfo) View.CurrentObjectContext.DirectoryObject;
			string[] allowedProperties = (string[]) objectOps.PropertiesAllowedToModify;
			// Sorts in place with the same case-insensitive comparer used by every BinarySearch
			// below, including those in the dial-in loaders that receive this array; unsorted
			// input would make those searches unreliable.
			Array.Sort(allowedProperties, StringComparer.OrdinalIgnoreCase);
			// All four terminal services sections are stored in the single userParameters
			// attribute, so one flag governs all of them.
			bool canUserParameterBeModified = Array.BinarySearch(allowedProperties, "userParameters", StringComparer.OrdinalIgnoreCase) >= 0;
			LoadEnvironmentSection(canUserParameterBeModified);
			LoadSessionSection(canUserParameterBeModified);
			LoadRemoteControlSection(canUserParameterBeModified);
			LoadTerminalServicesProfileSection(canUserParameterBeModified);
			LoadDialInSection(allowedProperties);
		}

		public void Save()
		{
			// Keys are case-insensitive and added with Add, so each attribute may be queued only
			// once across all Save sections.
			Dictionary<string, object[]> values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
			SaveUserParamsAttributeSections(values);
			SaveRemoteAccessPermission(values);
			SaveCallerId(values);
			SaveCallbackOptions(values);
			SaveStaticIPAddress(values);
			SaveStaticRoutes(values);

			// Nothing was editable, so no modify call is made and no result is shown.
			if (values.Count == 0)
			{
				return;
			}
			
			string modifiedObjectSp;

			OperationResult result = AdsiHelper.ModifyObject(
				View.CurrentObjectContext.DirectoryObject,
				values,
				null,
				out modifiedObjectSp
				);

			View.DisplayResult(result);

			// Warnings still redisplay the modified object; only an error result leaves the page
			// as it is.
			if (result.ResultType != OperationResultType.Error)
			{
				View.DisplayObject(modifiedObjectSp);
			}
		}

		#region Load sections

		/// <summary>
		/// No main control is loaded here; the sections are filled from Load instead.
		/// </summary>
		protected override void LoadMainControl()
		{
		}

		private void LoadEnvironmentSection(bool canUserParameterBeModified)
		{
			View.CanChangeEnvironmentSection = canUserParameterBeModified;

			// Returning here keeps the user's posted input. A non-editable section is reloaded on
			// every request, because its fields are shown but never saved.
			if (View.IsPostBack && canUserParameterBeModified)
			{
				return;
			}

			IADsTSUserEx tsUser = (IADsTSUserEx) View.CurrentObjectContext.DirectoryObject;

			View.TerminalServicesInitialProgram = tsUser.TerminalServicesInitialProgram;
			View.TerminalServicesWorkDirectory = tsUser.TerminalServicesWorkDirectory;
			// These settings are stored as integers; any nonzero value is shown as checked.
			View.ConnectClientDrivesAtLogon = tsUser.ConnectClientDrivesAtLogon != 0;
			View.ConnectClientPrintersAtLogon = tsUser.ConnectClientPrintersAtLogon != 0;
			View.DefaultToMainPrinter = tsUser.DefaultToMainPrinter != 0;
		}

		private void LoadSessionSection(bool canUserParameterBeModified)
		{
			View.CanChangeSessionSection = canUserParameterBeModified;

			if (View.IsPostBack && canUserParameterBeModified)
			{
				return;
			}

			IADsTSUserEx tsUser = (IADsTSUserEx) View.CurrentObjectContext.DirectoryObject;

			View.MaxDisconnectionTime = tsUser.MaxDisconnectionTime;
			View.MaxConnectionTime = tsUser.MaxConnectionTime;
			View.MaxIdleTime = tsUser.MaxIdleTime;
			View.BrokenConnectionAction = (BrokenConnectionAction) tsUser.BrokenConnectionAction;
			View.ReconnectionAction = (ReconnectionAction) tsUser.ReconnectionAction;
		}

		private void LoadRemoteControlSection(bool canUserParameterBeModified)
		{
			View.CanChangeRemoteControlSection = canUserParameterBeModified;

			if (View.IsPostBack && canUserParameterBeModified)
			{
				return;
			}

			IADsTSUserEx tsUser = (IADsTSUserEx) View.CurrentObjectContext.DirectoryObject;

			// The integer flag is wrapped here, and SaveUserParamsAttributeSections converts it
			// back with ToInt32.
			View.RemoteControlSettings = new RemoteControlSettings(tsUser.EnableRemoteControl);
		}

		private void LoadTerminalServicesProfileSection(bool canUserParameterBeModified)
		{
			View.CanChangeTerminalServicesProfileSection = canUserParameterBeModified;

			if (View.IsPostBack && canUserParameterBeModified)
			{
				return;
			}

			IADsTSUserEx tsUser = (IADsTSUserEx) View.CurrentObjectContext.DirectoryObject;
			
			View.TerminalServicesProfilePath = tsUser.TerminalServicesProfilePath;
			View.TerminalServicesHomeDrive = tsUser.TerminalServicesHomeDrive;
			View.TerminalServicesHomeDirectory = tsUser.TerminalServicesHomeDirectory;
			View.AllowLogon = tsUser.AllowLogon != 0;
		}

		private void LoadDialInSection(string[] allowedProperties)
		{
			IAdmTop directoryObject = View.CurrentObjectContext.DirectoryObject;
			// One snapshot with both the active and the saved form of each dial-in attribute is
			// shared by the five loaders below.
			IAdmObjectSnapshot snapshot = directoryObject.GetSnapshot(new object[] {
				"msNPAllowDialin",
				"msNPCallingStationID",
				"msNPSavedCallingStationID",
				"msRADIUSCallbackNumber",
				"msRADIUSFramedIPAddress",
				"msRADIUSFramedRoute",
				"msRADIUSServiceType",
				"msRASSavedCallbackNumber",
				"msRASSavedFramedIPAddress",
				"msRASSavedFramedRoute",
			});
			IAdmPropertyList props = snapshot.PropertyList;

			LoadRemoteAccessPermission(allowedProperties, props);
			LoadCallerId(allowedProperties, props);
			LoadCallbackOptions(allowedProperties, props);
			StaticIPAddress(allowedProperties, props);
			LoadStaticRoutes(allowedProperties, props);
		}

		private void LoadRemoteAccessPermission(string[] allowedProperties, IAdmPropertyList propertyList)
		{
			View.CanChangeRemoteAccessPermission = Array.BinarySearch(allowedProperties, "msNPAllowDialin", StringComparer.OrdinalIgnoreCase) >= 0;

			if (View.IsPostBack && View.CanChangeRemoteAccessPermission)
			{
				return;
			}

			bool[] values = AdsiHelper.GetPropertyValues<bool>(propertyList, "msNPAllowDialin");
			// No value at all means access is controlled by remote access policy;
			// SaveRemoteAccessPermission writes a null value list for that same choice.
			DialInRemoteAccessQualifier dialin = DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy;

			if (values != null && values.Length > 0)
			{
				dialin = values[0] ? DialInRemoteAccessQualifier.AllowAccess : DialInRemoteAccessQualifier.DenyAccess;
			}

			View.DialInRemoteAccessQualifier = dialin;
		}

		private void LoadCallerId(string[] allowedProperties, IAdmPropertyList propertyList)
		{
			// Editing requires both the active and the saved attribute, because saving can write
			// either or both.
			View.CanChangeCollerId = Array.BinarySearch(allowedProperties, "msNPCallingStationID", StringComparer.OrdinalIgnoreCase) >= 0 &&
									 Array.BinarySearch(allowedProperties, "msNPSavedCallingStationID", StringComparer.OrdinalIgnoreCase) >= 0;

			if (View.IsPostBack && View.CanChangeCollerId)
			{
				return;
			}

			string activeCallerId = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "msNPCallingStationID");
			string callerId = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "msNPSavedCallingStationID");

			// A non-empty active caller ID means verification is on. Otherwise the saved number is
			// shown with verification off, so the previous number reappears if the box is checked
			// again.
			if (!string.IsNullOrEmpty(activeCallerId))
			{
				View.VerifyCallerId = true;
				View.CallerId = activeCallerId;
			}
			else
			{
				View.VerifyCallerId = false;
				View.CallerId = callerId;
			}
		}

		private void LoadCallbackOptions(string[] allowedProperties, IAdmPropertyList propertyList)
		{
			View.CanChangeCallbackOptions = Array.BinarySearch(allowedProperties, "msRADIUSCallbackNumber", StringComparer.OrdinalIgnoreCase) >= 0 &&
											Array.BinarySearch(allowedProperties, "msRASSavedCallbackNumber", StringComparer.OrdinalIgnoreCase) >= 0 &&
											Array.BinarySearch(allowedProperties, "msRADIUSServiceType", StringComparer.OrdinalIgnoreCase) >= 0;

			if (View.IsPostBack && View.CanChangeCallbackOptions)
			{
				return;
			}

			int serviceType = AdsiHelper.GetSinglePropertyValue<int>(propertyList, "msRADIUSServiceType");

			string radiusCallerId = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "msRADIUSCallbackNumber");
			string savedCallerId = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "msRASSavedCallbackNumber");

			// The active callback number takes precedence; the saved one is shown only when the
			// active one is empty.
			if (!string.IsNullOrEmpty(radiusCallerId))
			{
				View.CallbackCaller = radiusCallerId;
			}
			else
			{
				View.CallbackCaller = savedCallerId;
			}

			// For example, service type 4 with an empty active callback number loads as
			// SetByCaller, and with a number set loads as Always. Any other service type loads as
			// NoCallback, whatever numbers are stored.
			if (serviceType == msRADIUSServiceTypeCallbackConst)
			{
				View.CallbackOptions = String.IsNullOrEmpty(radiusCallerId) ? CallbackOption.SetByCaller : CallbackOption.Always;
			}
			else
			{
				View.CallbackOptions = CallbackOption.NoCallback;
			}
		}

		private void StaticIPAddress(string[] allowedProperties, IAdmPropertyList propertyList)
		{
			View.CanChangeStaticIP = Array.BinarySearch(allowedProperties, "msRADIUSFramedIPAddress", StringComparer.OrdinalIgnoreCase) >= 0 &&
									 Array.BinarySearch(allowedProperties, "msRASSavedFramedIPAddress", StringComparer.OrdinalIgnoreCase) >= 0;

			if (View.IsPostBack && View.CanChangeStaticIP)
			{
				return;
			}
			
			
			int ip = IPAddress.HostToNetworkOrder(AdsiHelper.GetSinglePropertyValue<int>(propertyList, "msRADIUSFramedIPAddress"));
			int savedIP = IPAddress.HostToNetworkOrder(AdsiHelper.GetSinglePropertyValue<int>(propertyList, "msRASSavedFramedIPAddress"));
			
			if (ip != 0)
			{
				View.AssignStaticIPAddress = true;
				View.StaticIPAddress = new IPAddress((uint)ip);
			}
			else
			{
				View.AssignStaticIPAddress = false;
				View.StaticIPAddress = new IPAddress((uint)savedIP);
			}
		}

		private void LoadStaticRoutes(string[] allowedProperties, IAdmPropertyList propertyList)
		{
			View.CanChangeStaticRoutes = Array.BinarySearch(allowedProperties, "msRADIUSFramedRoute", StringComparer.OrdinalIgnoreCase) >= 0 &&
									 Array.BinarySearch(allowedProperties, "msRASSavedFramedRoute", StringComparer.OrdinalIgnoreCase) >= 0;

			if (View.IsPostBack && View.CanChangeStaticRoutes)
			{
				return;
			}

			string[] values;
			string[] activeValues = AdsiHelper.GetPropertyValues<string>(propertyList, "msRADIUSFramedRoute");
			if (activeValues != null && activeValues.Length > 0)
			{
				values = activeValues;
				View.ApplyStaticRoutes = true;
			}
			else
			{
				values = AdsiHelper.GetPropertyValues<string>(propertyList, "msRASSavedFramedRoute");
			}
			// When neither attribute has values, SetStaticRoutes is not called at all.
			if (values != null)
			{
				List<StaticRouteInfo> routes = new List<StaticRouteInfo>(values.Length);
				for (int i = 0; i < values.Length; i++)
				{
					StaticRouteInfo route;
					// Entries that fail to parse are skipped, and the remaining routes are still
					// shown.
					try
					{
						route = StaticRouteInfo.Parse(values[i]);
					}
					catch (FormatException)
					{
						continue;
					}
					routes.Add(route);
				}

				View.SetStaticRoutes(routes);
			}
		}

		#endregion

		#region Save sections

		private void SaveUserParamsAttributeSections(Dictionary<string, object[]> values)
		{
			// The four flags all come from the same userParameters check in Load, so they are
			// either all set or all clear.
			if (View.CanChangeEnvironmentSection &&
				View.CanChangeRemoteControlSection &&
				View.CanChangeSessionSection &&
				View.CanChangeTerminalServicesProfileSection)
			{
				IADsTSUserEx tsUser = (IADsTSUserEx) View.CurrentObjectContext.DirectoryObject;

				// The IADsTSUserEx setters change the userParameters value cached on the object;
				// that value is read back with IADs.Get below and queued as a single attribute.
				tsUser.AllowLogon = View.AllowLogon ? 1 : 0;

				tsUser.TerminalServicesInitialProgram = View.TerminalServicesInitialProgram;
				tsUser.TerminalServicesWorkDirectory = View.TerminalServicesWorkDirectory;

				tsUser.TerminalServicesWorkDirectory = View.TerminalServicesWorkDirectory;
				tsUser.ConnectClientDrivesAtLogon = View.ConnectClientDrivesAtLogon ? 1 : 0;
				tsUser.ConnectClientPrintersAtLogon = View.ConnectClientPrintersAtLogon ? 1 : 0;
				tsUser.DefaultToMainPrinter = View.DefaultToMainPrinter ? 1 : 0;

				tsUser.MaxDisconnectionTime = View.MaxDisconnectionTime;
				tsUser.MaxConnectionTime = View.MaxConnectionTime;
				tsUser.MaxIdleTime = View.MaxIdleTime;

				tsUser.BrokenConnectionAction = (int) View.BrokenConnectionAction;
				tsUser.ReconnectionAction = (int) View.ReconnectionAction;

				// Reverses the wrapping done in LoadRemoteControlSection.
				tsUser.EnableRemoteControl = View.RemoteControlSettings.ToInt32();

				tsUser.TerminalServicesHomeDirectory = View.TerminalServicesHomeDirectory;
				tsUser.TerminalServicesHomeDrive = View.TerminalServicesHomeDrive;

				tsUser.TerminalServicesProfilePath = View.TerminalServicesProfilePath;
				
				// Save it
				values.Add(
					"userParameters",
					new object[] { ((IADs) View.CurrentObjectContext.DirectoryObject).Get("userParameters") }
					);
			}
		}

		private void SaveRemoteAccessPermission(Dictionary<string, object[]> values)
		{
			if (View.CanChangeRemoteAccessPermission)
			{
				// Stored as a null value list, which Load maps back to ThroughRemoteAccessPolicy.
				if(View.DialInRemoteAccessQualifier == DialInRemoteAccessQualifier.ThroughRemoteAccessPolicy)
				{
					values.Add("msNPAllowDialin", null);
				}
				else
				{
					values.Add("msNPAllowDialin", new object[] { View.DialInRemoteAccessQualifier == DialInRemoteAccessQualifier.AllowAccess });
				}
			}
		}

		private void SaveCallerId(Dictionary<string, object[]> values)
		{
			if (View.CanChangeCollerId)
			{
				// With verification on, the same number becomes both active and saved. With
				// verification off, the active ID is cleared, and the typed number is kept as the
				// saved value or the saved value is cleared when nothing was typed.
				if(View.VerifyCallerId)
				{
					values.Add("msNPCallingStationID", new object[] { View.CallerId });
					values.Add("msNPSavedCallingStationID", new object[] { View.CallerId });
				}
				else
				{
					values.Add("msNPCallingStationID", null);

					if(String.IsNullOrEmpty(View.CallerId))
					{
						values.Add("msNPSavedCallingStationID", null);
					}
					else
					{
						values.Add("msNPSavedCallingStationID", new object[] { View.CallerId });
					}
				}
			}
		}

		private void SaveCallbackOptions(Dictionary<string, object[]> values)
		{
			if (View.CanChangeCallbackOptions)
			{
				// NoCallback clears only the service type, so any stored numbers remain. Always
				// writes the number as both active and saved. SetByCaller clears the active number
				// and leaves the saved one. This matches Load, which reports Always only when an
				// active number exists.
				if(View.CallbackOptions == CallbackOption.NoCallback)
				{
					values.Add("msRADIUSServiceType", null);
				}
				else
				{
					values.Add("msRADIUSServiceType", new object[] { msRADIUSServiceTypeCallbackConst });

					if(View.CallbackOptions == CallbackOption.Always)
					{
						values.Add("msRADIUSCallbackNumber", new object[] { View.CallbackCaller });
						values.Add("msRASSavedCallbackNumber", new object[] { View.CallbackCaller });
					}
					else
					{
						values.Add("msRADIUSCallbackNumber", null);
					}
				}
			}
		}

		private void SaveStaticIPAddress(Dictionary<string, object[]> values)
		{
			if (View.CanChangeStaticIP)
			{
				if (View.AssignStaticIPAddress)
				{
					IPAddress ip = View.StaticIPAddress;
					if(ip != null)
					{
						int hostIP = BitConverter.ToInt32(ip.GetAddressBytes(), 0);
						hostIP = IPAddress.NetworkToHostOrder((int)hostIP);

						values.Add("msRADIUSFramedIPAddress", new object[] { hostIP });
						values.Add("msRASSavedFramedIPAddress", new object[] { hostIP });
						return;
					}
				}

				// Reached when no static address is assigned or none was entered; only the active
				// value is cleared, so the saved address is kept for the next load.
				values.Add("msRADIUSFramedIPAddress", null);
			}
		}

		private void SaveStaticRoutes(Dictionary<string, object[]> values)
		{
			if (View.CanChangeStaticRoutes)
			{
				ICollection<StaticRouteInfo> routes = View.GetStaticRoutes();
				// An empty list clears both attributes, whatever the ApplyStaticRoutes setting.
				if (routes.Count == 0)
				{
					values.Add("msRADIUSFramedRoute", null);
					values.Add("msRASSavedFramedRoute", null);
					return;
				}
				List<object> values2 = new List<object>(routes.Count);
				foreach(StaticRouteInfo route in routes)
				{
					// ToString gives the stored text form that StaticRouteInfo.Parse reads back in
					// LoadStaticRoutes.
					values2.Add(route.ToString());
				}
				// Applied routes are written to both attributes. Otherwise the active attribute is
				// cleared and the routes are kept only in the saved attribute, which
				// LoadStaticRoutes falls back to.
				if (View.ApplyStaticRoutes)
				{
					values.Add("msRADIUSFramedRoute", values2.ToArray());
					values.Add("msRASSavedFramedRoute", values2.ToArray());
				} 
				else
				{
					values.Add("msRADIUSFramedRoute", null);
					values.Add("msRASSavedFramedRoute", values2.ToArray());
				}
				
			}
		}

		#endregion
	}
}

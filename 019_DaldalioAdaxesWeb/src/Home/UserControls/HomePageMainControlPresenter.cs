using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Defines the presenter part for the Home component's main control
	/// </summary>
	public class HomePageMainControlPresenter : AuthenticatedUserPresenter<IHomePageMainControl>
	{
		/// <summary>
		/// Chosen by the constructor; the internal overload lets another configuration element
		/// replace the read-only instance.
		/// </summary>
		private HomeComponentElement configElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="HomePageMainControlPresenter"/> class.
		/// </summary>
		/// <param name="view">The view instance to be served by this presenter.</param>
		public HomePageMainControlPresenter(IHomePageMainControl view)
			: this(view, WebInterfaceSection.ReadOnlyInstance.HomeComponent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HomePageMainControlPresenter"/> class.
		/// Allows to use an alternative config element instance.
		/// </summary>
		/// <param name="view">The view instance to be served by this presenter.</param>
		/// <param name="configElement">Configuration element instance.</param>
		internal HomePageMainControlPresenter(IHomePageMainControl view, HomeComponentElement configElement)
			: base(view)
		{
			this.configElement = configElement;

			// All three panels are loaded during the view's Init, on every request, including
			// postbacks.
			View.Init += View_Init;
		}

		#region LoadActiveDirectoryPanel
		private void LoadActiveDirectoryPanel()
		{
			//if the content type is custom objects list then load the objects specified in the configuration file
			if(configElement.ActiveDirectoryPanel.ContentType == ActiveDirectoryPanelContentType.CustomDirectoryObjects)
			{
				LoadActiveDirectoryCustomObjects();
				return;
			}
			//if the content type is domain list then show all available managed domains
			else
			{
				LoadActiveDirectoryDomains();
				return;
			}
		}

		private void LoadActiveDirectoryDomains()
		{
			ManagedDomainCache cache = new ManagedDomainCache(View.Context);
			IList<ManagedForest> forests = cache.GetForests();

			// Sized by the number of forests; the non-operational group can add one more item.
			List<HomePageDataItemGroup> dataSource = new List<HomePageDataItemGroup>(forests.Count);
			HomePageDataItemGroup unnamedGroup = new HomePageDataItemGroup(Strings.NonOperationalDomains);
			HomePageDataItemGroup forestGroup;
			HomePageDirectoryObjectDataItem dataItem;
			foreach(ManagedForest forest in forests)
			{
				forestGroup=new HomePageDataItemGroup(forest.Name);
				foreach (ManagedDomain domain in forest.Domains)
				{
					// Operating domains whose default naming context cannot be bound are left out
					// of every group; unavailable and unregistered ones still go to the non-operational one.
					if(!domain.IsDefaultContextBindable && domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
					{
						continue;
					}

					//for undiscovered domains, show an image and don't provide any action
					switch (domain.Status)
					{
						// Unavailable and unregistered domains go, without a link, into one shared
						// group after all forests. Statuses other than Registered are skipped.
						case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE:
						{
							dataItem=new HomePageDirectoryObjectDataItem(domain.Name, "domain.big.unavailable.png");
							dataItem.ToolTip=Strings.DomainUnavailableToolTip;
							unnamedGroup.Items.Add(dataItem);
							// `continue` here applies to the enclosing foreach, so the
							// link-building code below runs only for registered domains.
							continue;
						}
						case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED:
						{
							dataItem=new HomePageDirectoryObjectDataItem(domain.Name, "domain.big.unregistered.png");
							dataItem.ToolTip=Strings.DomainUnregisteredToolTip;
							unnamedGroup.Items.Add(dataItem);
							continue;
						}
						case ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING:
						{
							break;
						}
						default:
						{
							continue;
						}
					}
					
					//For normal domains provide a link to ViewObject.aspx with a valid path. 
					//We don't check if the DN is valid because such check used to be too slow.
					//The page we are pointing to provides a corresponding error message if such DN is not available.
					String imageUrl = DirectoryObjectTypeIconManager.Instance.GetBigIcon("domainDns", false, false);
					String navigateUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", new AdsPath(domain.Name, domain.DefaultNamingContext).ToString());

					dataItem=new HomePageDirectoryObjectDataItem(domain.Name, imageUrl);
					dataItem.NavigationUrl=navigateUrl;
					forestGroup.Items.Add(dataItem);
				}
				// Forests left empty after filtering get no group.
				if(forestGroup.Items.Count > 0) dataSource.Add(forestGroup);
			}
			if(unnamedGroup.Items.Count > 0) dataSource.Add(unnamedGroup);

			// A single group keeps no heading. The title is nulled here and then set to an empty
			// string on line 414.
			if(dataSource.Count == 1) dataSource[0].Title=null;

			// If there are no domains show a message.
			if(dataSource.Count == 0)
			{
				View.ActiveDirectoryPanel.GroupItemRepeater.Visible=false;
				View.ActiveDirectoryPanel.EmptyContentPanel.Visible=true;
				View.ActiveDirectoryPanel.EmptyContentImage.Visible=false;

				View.ActiveDirectoryPanel.EmptyContentLabel.Text=Strings.NoRegisterdManagedDomainFound;
			}
			//otherwise bind the data
			else
			{
				if(dataSource.Count == 1) dataSource[0].Title="";

				View.ActiveDirectoryPanel.EmptyContentPanel.Visible=false;
				View.ActiveDirectoryPanel.GroupItemRepeater.Visible=true;
				View.ActiveDirectoryPanel.GroupItemRepeater.DataSource=dataSource;
				View.ActiveDirectoryPanel.GroupItemRepeater.DataBind();
			}
		}

		private void LoadActiveDirectoryCustomObjects()
		{
			try
			{
				List<HomePageDataItemGroup> dataSource=new List<HomePageDataItemGroup>();

				HomePageDataItemGroup unnamedGroup=CreateCustomDirectoryObjectGroup(null, configElement.ActiveDirectoryPanel.CustomObjectContent.Items);
				if(unnamedGroup != null) dataSource.Add(unnamedGroup);

				HomePageDataItemGroup group;
				foreach(CustomDirectoryObjectGroupElement element in configElement.ActiveDirectoryPanel.CustomObjectContent.Groups)
				{
					group=CreateCustomDirectoryObjectGroup(ConfigurationHelper.GetResourceString(element.Title), element.Items);
					if(group != null) dataSource.Add(group);
				}
				
				// If there are no custom objects show contact support message.
				if(dataSource.Count == 0)
				{
					View.ActiveDirectoryPanel.GroupItemRepeater.Visible=false;
					View.ActiveDirectoryPanel.EmptyContentPanel.Visible=true;
					View.ActiveDirectoryPanel.EmptyContentImage.Visible=false;

					View.ActiveDirectoryPanel.EmptyContentLabel.Text=Strings.NoObjects;
				}
				//otherwise bind the data
				else
				{
					View.ActiveDirectoryPanel.EmptyContentPanel.Visible=false;
					View.ActiveDirectoryPanel.GroupItemRepeater.Visible=true;
					View.ActiveDirectoryPanel.GroupItemRepeater.DataSource=dataSource;
					View.ActiveDirectoryPanel.GroupItemRepeater.DataBind();
				}
			}
			catch (COMException comEx)
			{
				//show a warning and the error description to te user
				View.ActiveDirectoryPanel.GroupItemRepeater.Visible=false;
				View.ActiveDirectoryPanel.EmptyContentPanel.Visible=true;
				View.ActiveDirectoryPanel.EmptyContentImage.ImageUrl=CommonImages.BuildMessageTypeIconUrl("warning.big.png");

				View.ActiveDirectoryPanel.EmptyContentLabel.Text=comEx.Message;
			}
		}

		private HomePageDataItemGroup CreateCustomDirectoryObjectGroup(String title, CustomDirectoryObjectElementCollection customObjectElements)
		{
			if(customObjectElements.Count == 0)
			{
				return null;
			}

			// Keyed case-insensitively by DN or input text, so each failing entry is logged once.
			// ContainsKey checks guard the Add calls, which throw on duplicate keys.
			Dictionary<String, String> errorList = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
			List<DN> dnList = new List<DN>(customObjectElements.Count);
			List<String> pathList = new List<String>(customObjectElements.Count);

			//convert the string values to DN objects, log errors if unable
			foreach(CustomDirectoryObjectElement element in customObjectElements)
			{
				DN dn=ConvertToDN(element.ObjectDN, errorList);
				if(dn != null)
				{
					dnList.Add(dn);
					//build the ADS path of the object
					String server=Transform.ExtractDomainNameFromDN(dn);
					if(String.IsNullOrEmpty(server))
					{
						server=BackendExtender.GetHostPort(NearestService.Backend);
					}
					AdsPath path=new AdsPath(server, dn.ToString());
					pathList.Add(path.ToString());
				}
			}

			//load objects
			IList<DirectoryObjectInfo> directoryObjects = DirectoryObjectSearcher.SearchObjects(pathList, propertiesToLoad, null, View.Context);
			//build a dictionary (DN, DirectoryObjectInfo)
			Dictionary<DN, DirectoryObjectInfo> dictionary = new Dictionary<DN, DirectoryObjectInfo>(directoryObjects.Count);
			foreach(DirectoryObjectInfo directoryObject in directoryObjects)
			{
				// Results sharing the same DN are stored once, so the configuration may list
				// the same object twice.
				dictionary[new DN(directoryObject.Path.DN)] = directoryObject;
			}
			//sort the directory object array based on the dnList sequence
			directoryObjects=new List<DirectoryObjectInfo>(dictionary.Count);
			DirectoryObjectInfo value;
			foreach(DN dn in dnList)
			{
				//if object has been suddenly deleted, then log an error
				if(!dictionary.TryGetValue(dn, out value))
				{
					if(!errorList.ContainsKey(dn.ToString()))
						errorList.Add(dn.ToString(), Strings.ObjectWasNotFound);
				}
				//add the object
				else
				{
					directoryObjects.Add(value);
				}
			}

			//report all problems found
			ReportWarnings(errorList);
			//create the group
			return CreateDirectoryObjectGroup(title, directoryObjects);
		}
		
		//converts a DN string to the corresponding DN object.
		private DN ConvertToDN(String dnString, Dictionary<String, String> errorList)
		{
			DN dn=null;
			try
			{
				// The configured text may contain value references resolved for the current user,
				// so one setting can give each user a different DN.
				String resolvedDn = ValueReferenceUtils.ResolveOnCurrentUser(dnString, View.Context, true);
				
				dn=new DN(resolvedDn);
			}
			catch(Exception ex)
			{
				if(!errorList.ContainsKey(dnString))
					errorList.Add(dnString, ex.Message);
				return null;
			}

			return dn;
		}

		#endregion LoadActiveDirectoryPanel
		private void ReportWarnings(Dictionary<String, String> errorList)
		{
			if(errorList.Count > 0)
			{
				String userName=View.Context.CurrentUser.Name;
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat(Strings.FailedToShowObjectsForUser, userName);
				foreach(KeyValuePair<String, String> pair in errorList)
				{
					builder.AppendFormat("\n\"{0}\": {1}", pair.Key, pair.Value);
				}
				Logger.Log(MessageType.Information, builder.ToString());
			}
		}

		#region LoadBusinessUnitsInfo
		private void LoadBusinessUnitsInfo()
		{
			//bind to the "Adaxes\Configuration\BusinessUnits" container
			IAdmTop container;
			try
			{
				// Capacity 2 matches the two searches below: plain containers first, then business
				// units.
				List<HomePageDataItemGroup> dataSource = new List<HomePageDataItemGroup>(2);

				String containerPath = NearestService.Backend.GetConfigurationContainerPath("BusinessUnits");
				container=BindToDirectoryObject(containerPath);
				//search for all objects of this container
				DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(container);
				// Results are not cached, so each page load reflects the current business units.
				searcher.CacheResults=false;
				searcher.SetPropertiesToLoad(propertiesToLoad);
				searcher.SearchFilter=FilterBuilder.Create("objectCategory", "container");
				searcher.SearchScope=ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
				searcher.Sort=new AdmSortOption("cn", AdmSortDirection.Ascending);
				IList<DirectoryObjectInfo> directoryObjects=searcher.ExecuteSearch();
				//create a data group with the data
				HomePageDataItemGroup unnamedGroup=CreateDirectoryObjectGroup(null, directoryObjects);
				if(unnamedGroup != null) dataSource.Add(unnamedGroup);

				// The same searcher, with its scope, sort and properties, is reused and only its
				// filter changes; each result set becomes its own untitled group.
				searcher.SearchFilter=FilterBuilder.Create("objectCategory", "adm-BusinessUnit");
				directoryObjects=searcher.ExecuteSearch();
				//create a data group with the data
				HomePageDataItemGroup adaxesGroup=CreateDirectoryObjectGroup(null, directoryObjects);
				if(adaxesGroup != null) dataSource.Add(adaxesGroup);

				//if there are no any business units defined (it can happen if user if BU manager only), then show a message
				if(dataSource.Count == 0)
				{
					View.BusinessUnitPanel.GroupItemRepeater.Visible=false;
					View.BusinessUnitPanel.EmptyContentPanel.Visible=true;
					View.BusinessUnitPanel.EmptyContentLabel.Text=Strings.NoBusinessUnitsFound;
					View.BusinessUnitPanel.EmptyContentImage.Visible=false;

					return;
				}

				View.BusinessUnitPanel.EmptyContentPanel.Visible=false;
				View.BusinessUnitPanel.GroupItemRepeater.Visible=true;

				//bind the repeater
				View.BusinessUnitPanel.GroupItemRepeater.DataSource=dataSource;
				View.BusinessUnitPanel.GroupItemRepeater.DataBind();
			}
			//no access to the container
			catch(COMException comEx)
			{
				//show a warning and the error description to te user
				View.BusinessUnitPanel.GroupItemRepeater.Visible=false;
				View.BusinessUnitPanel.EmptyContentPanel.Visible=true;
				View.BusinessUnitPanel.EmptyContentImage.ImageUrl=CommonImages.BuildMessageTypeIconUrl("warning.big.png");

				// These two Win32 error codes are shown as the localized "not allowed" text; any
				// other COM error shows its own message.
				if(comEx.ErrorCode == ComHresult.FromWin32(8240) || 
					comEx.ErrorCode == ComHresult.FromWin32(8202))
				{
					View.BusinessUnitPanel.EmptyContentLabel.Text=Strings.ErrorNotAllowedBusinessUnits;
				}
				else
				{
					View.BusinessUnitPanel.EmptyContentLabel.Text=comEx.Message;
				}
			}
		}
		#endregion LoadBusinessUnitsInfo

		#region LoadHomeActions
		private void LoadHomeActions()
		{
			//check if there are configured action groups and items
			HomeActionGroup[] actionGroups = HomeActionManager.GetInstance(View.Context).GetActionGroups();
			// With no action groups the panel shows a message instead of an empty repeater.
			if(actionGroups.Length == 0)
			{
				View.HomeActionPanel.GroupItemRepeater.Visible=false;
				View.HomeActionPanel.EmptyContentPanel.Visible=true;
				View.HomeActionPanel.EmptyContentImage.Visible=false;
				View.HomeActionPanel.EmptyContentLabel.Text=Strings.NoHomeActionsDefined;
				return;
			}

			View.HomeActionPanel.EmptyContentPanel.Visible=false;

			List<HomePageDataItemGroup> dataSource = new List<HomePageDataItemGroup>();
			HomePageDataItemGroup dataItemGroup;
			HomePageDataItem dataItem;
			//for every action group create a HomePageDataItemGroup
			foreach(HomeActionGroup group in actionGroups)
			{
				dataItemGroup = new HomePageDataItemGroup(group.Title);
				// Action groups are added even with no actions, unlike the directory object
				// groups, which drop empty ones.
				dataSource.Add(dataItemGroup);

				//fill the data group with action items
				foreach(HomeAction action in group.Actions)
				{
					dataItem=CreateActionItem(action);
					dataItemGroup.Items.Add(dataItem);
				}
			}

			View.HomeActionPanel.GroupItemRepeater.Visible=true;
			View.HomeActionPanel.GroupItemRepeater.DataSource=dataSource;
			View.HomeActionPanel.GroupItemRepeater.DataBind();
		}

		private static HomePageActionDataItem CreateActionItem(HomeAction homeAction)
		{
			HomePageActionDataItem actionDataItem=new HomePageActionDataItem(homeAction.Name, homeAction.IconInfo);
			actionDataItem.Confirmation=homeAction.HomePageLinkConfirmation;
			actionDataItem.LinkTarget=homeAction.HomePageLinkTarget;
			actionDataItem.ToolTip=homeAction.HomePageLinkToolTip;
			actionDataItem.NavigationUrl=homeAction.HomePageLinkUrl;

			return actionDataItem;
		}
		#endregion

		#region Helper methods

		private HomePageDataItemGroup CreateDirectoryObjectGroup(String title, IList<DirectoryObjectInfo> directoryObjects)
		{
			if(directoryObjects.Count == 0)
			{
				return null;
			}

			// Counts names case-insensitively, skipping "top" objects. Two objects both named
			// "Sales" get count 2, so both show their full names, keeping entries apart.
			Dictionary<String, Int32> nameDuplicatesMap = new Dictionary<String, Int32>(StringComparer.OrdinalIgnoreCase);

			foreach(DirectoryObjectInfo directoryObject in directoryObjects)
			{
				//skip objects of the "top" type
				if(StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "top"))
					continue;
			
				if(!nameDuplicatesMap.ContainsKey(directoryObject.Name)) nameDuplicatesMap.Add(directoryObject.Name, 1);
				else nameDuplicatesMap[directoryObject.Name]++;
			}

			//the new data group
			HomePageDataItemGroup group = new HomePageDataItemGroup(title);

			//for every object create a data item
			foreach (DirectoryObjectInfo directoryObject in directoryObjects)
			{
				//skip objects of the "top" type
				if(StringComparer.OrdinalIgnoreCase.Equals(directoryObject.ObjectType, "top"))
					continue;

				//if there are duplicates for this object's name, then we will show the full name
				bool useFullName = false;
				if(nameDuplicatesMap.ContainsKey(directoryObject.Name)) useFullName=(nameDuplicatesMap[directoryObject.Name] > 1);
				
				HomePageDirectoryObjectDataItem dataItem = CreateDirectoryObjectItem(directoryObject, useFullName);

				//add the item to the group
				group.Items.Add(dataItem);
			}

			//don't return empty groups
			if(group.Items.Count == 0) return null;

			return group;
		}

		private HomePageDirectoryObjectDataItem CreateDirectoryObjectItem(DirectoryObjectInfo directoryObject, bool useFullName)
		{
			String name;
			if(useFullName)
			{
				// An empty domain means a business unit in the configuration store, so its full
				// name is built relative to the BusinessUnits container.
				String domain=AdsiHelper.GetObjectDomain(directoryObject.Path);
				//for BU objects
				if(String.IsNullOrEmpty(domain))
				{
					String buRootContainer=NearestService.Backend.GetConfigurationContainerPath("BusinessUnits");
					name=AdsiHelper.GetConfigurationObjectFullName(directoryObject.Path, buRootContainer);
				}
				//for regular objects
				else
				{
					name=AdsiHelper.GetObjectFullName(directoryObject.Path);
				}
			}
			else
			{
				name=directoryObject.Name;
			}

			HomePageDirectoryObjectDataItem dataItem = new HomePageDirectoryObjectDataItem(name, directoryObject.Icons.Big);
			dataItem.NavigationUrl=UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", directoryObject.Path.ToString());
			// The description is used as the tooltip, which is why "description" is in
			// propertiesToLoad.
			dataItem.ToolTip=directoryObject.GetPropertyValue<String>("description");

			return dataItem;
		}
		#endregion
		#region event handling
		
		private void View_Init(object sender, EventArgs e)
		{
			//manage the Active Directory panel
			if(configElement.ActiveDirectoryVisible)
			{
				View.ActiveDirectoryPanel.Visible=true;
				LoadActiveDirectoryPanel();
			}
			else
			{
				View.ActiveDirectoryPanel.Visible=false;
			}
			
			//manage the business units panel
			if(configElement.BusinessUnitsVisible)
			{
				View.BusinessUnitPanel.Visible=true;
				LoadBusinessUnitsInfo();
			}
			else
			{
				View.BusinessUnitPanel.Visible=false;
			}

			//manage the actions panel
			if(configElement.ActionsVisible)
			{
				View.HomeActionPanel.Visible=true;
				LoadHomeActions();
			}
			else
			{
				View.HomeActionPanel.Visible=false;
			}
		}
		#endregion
		//the list of directory object properties that should be fetched
		private static readonly String[] propertiesToLoad = new String[] { "objectClass", "userAccountControl", "description" };
	}
}

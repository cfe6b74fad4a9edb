using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Root container of a <see cref="ContainerSelectionInfo"/>
	/// </summary>
	public sealed class ContainerSelectionRootContainerInfo
	{
		#region Fields
		private AdsPath rootContainerPath;
		private bool canRootContainerBeSelected;
		#endregion


		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerSelectionRootContainerInfo"/> class. 
		/// </summary>
		/// <param name="rootContainerPath">Path to the <see cref="ContainerSelectionInfo"/> root container.</param>
		/// <param name="canRootContainerBeSelected">Indicates, whether the root container can be selected. </param>
		public ContainerSelectionRootContainerInfo(
			AdsPath rootContainerPath,
			bool canRootContainerBeSelected
			)
		{
			if (rootContainerPath == null)
				throw new ArgumentNullException("rootContainerPath");

			this.rootContainerPath = rootContainerPath;
			this.canRootContainerBeSelected = canRootContainerBeSelected;
		}
		#endregion


		#region Public properties
		/// <summary>
		/// Gets root container path.
		/// </summary>
		public AdsPath RootContainerPath
		{
			get { return rootContainerPath; }
		}

		/// <summary>
		/// Indicates, whether this root container can be selected or not.
		/// </summary>
		public bool CanRootContainerBeSelected
		{
			get { return canRootContainerBeSelected; }
		}
		#endregion
	}

	/// <summary>
	/// Default container of a <see cref="ContainerSelectionInfo"/>
	/// </summary>
	public sealed class ContainerSelectionDefaultContainerInfo
	{
		#region Fields
		private AdsPath defaultContainerPath;
		private bool forceUseDefaultContainer;
		#endregion


		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerSelectionDefaultContainerInfo"/> class.
		/// </summary>
		/// <param name="defaultContainerPath">Path to the default container.</param>
		/// <param name="forceUseDefaultContainer">Indicates, whether the default container must be forcibly used.</param>
		public ContainerSelectionDefaultContainerInfo(
			AdsPath defaultContainerPath,
			bool forceUseDefaultContainer)
		{
			if (defaultContainerPath == null)
				throw new ArgumentNullException("defaultContainerPath");

			this.defaultContainerPath = defaultContainerPath;
			this.forceUseDefaultContainer = forceUseDefaultContainer;
		}
		#endregion


		#region Public properties
		/// <summary>
		/// Gets default container path.
		/// </summary>
		public AdsPath DefaultContainerPath
		{
			get { return defaultContainerPath; }
		}

		/// <summary>
		/// Indicates, whether the default container must be forcibly used.
		/// </summary>
		public bool ForceUseDefaultContainer
		{
			get { return forceUseDefaultContainer; }
		}
		#endregion
	}

	/// <summary>
	/// Describes which container should be selected (and how).
	/// </summary>
	public sealed class ContainerSelectionInfo
	{
		#region Fields
		private ContainerSelectionRootContainerInfo rootContainerInfo;
		private ContainerSelectionDefaultContainerInfo defaultContainerInfo;

		private bool selectOrganizationalUnitsOnly;
		private string ldapFilter;

		private bool autoStartSearch;

		#endregion

		#region Constructor(s)
		/// <summary>
		/// Creates ContainerSelectionInfo. If <paramref name="rootContainerInfo"/> is not null,
		/// the search will be performed only among the subordinates of the root container.
		/// </summary>
		public ContainerSelectionInfo(
			ContainerSelectionRootContainerInfo rootContainerInfo,
			ContainerSelectionDefaultContainerInfo defaultContainerInfo,
			bool selectOrganizationalUnitsOnly,
			string ldapFilter
			)
			: this(rootContainerInfo, defaultContainerInfo, selectOrganizationalUnitsOnly, ldapFilter, true)
		{
		}

		/// <summary>
		/// Creates ContainerSelectionInfo. If <paramref name="rootContainerInfo"/> is not null,
		/// the search will be performed only among the subordinates of the root container.
		/// </summary>
		public ContainerSelectionInfo(
			ContainerSelectionRootContainerInfo rootContainerInfo,
			ContainerSelectionDefaultContainerInfo defaultContainerInfo,
			bool selectOrganizationalUnitsOnly,
			string ldapFilter,
			bool autoStartSearch
			)
		{
			this.rootContainerInfo = rootContainerInfo;
			this.defaultContainerInfo = defaultContainerInfo;
			this.selectOrganizationalUnitsOnly = selectOrganizationalUnitsOnly;
			this.ldapFilter = ldapFilter;
			this.autoStartSearch = autoStartSearch;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerSelectionInfo"/> class.
		/// </summary>
		/// <param name="configurationElement">Corresponding container in the configuration.</param>
		/// <param name="context"><see cref="IHttpContext"/> instance.</param>
		public ContainerSelectionInfo(
			ContainerSelectionElement configurationElement,
			IHttpContext context
			)
		{
			if (configurationElement == null)
				throw new ArgumentNullException("configurationElement");

			// The null check is already covered by IsNullOrEmpty; an empty DN leaves the root
			// unset, so the whole directory can be searched.
			if (configurationElement.RootContainerDN != null
				&& !String.IsNullOrEmpty(configurationElement.RootContainerDN)
				)
			{
				string rootContainerDN = configurationElement.RootContainerDN;

				// A root DN that cannot be resolved is not caught here, so a bad root in
				// configuration fails construction.
				AdsPath rootContainerPath = HomeActionsHelper.ResolveDN(rootContainerDN, context);
				bool canRootContainerBeSelected = configurationElement.CanRootContainerBeSelected;

				rootContainerInfo = new ContainerSelectionRootContainerInfo(
					rootContainerPath, canRootContainerBeSelected);
			}

			if (configurationElement.DefaultContainerDN != null
				&& !String.IsNullOrEmpty(configurationElement.DefaultContainerDN)
			)
			{
				bool forceUseDefaultContainer = configurationElement.ForceUseDefaultContainer;
				string defaultContainerDN = configurationElement.DefaultContainerDN;

				AdsPath defaultContainerPath = null;
				// An unresolvable default container is tolerated when it is only a suggestion: the
				// info stays null and no container is preselected.
				try
				{
					defaultContainerPath = HomeActionsHelper.ResolveDN(defaultContainerDN, context);
				}
				catch (Exception)
				{
					if (forceUseDefaultContainer)
					{
						// If we should use a strictly defined container and it couldn't be resolved,
						// there's nothing we can do.
						throw;
					}
				}

				if (defaultContainerPath != null)
				{
					defaultContainerInfo = new ContainerSelectionDefaultContainerInfo(
						defaultContainerPath, forceUseDefaultContainer);
				}
			}

			selectOrganizationalUnitsOnly = configurationElement.SelectOrganizationalUnitsOnly;

			if (configurationElement.LdapFilter != null
				&& !String.IsNullOrEmpty(configurationElement.LdapFilter))
			{
				// expand value references
				ldapFilter = HomeActionsHelper.ResolveValueReferences(
					configurationElement.LdapFilter, context);
			}

			autoStartSearch = configurationElement.AutoStartSearch;
		}
		#endregion


		#region Public properties
		public bool AutoStartSearch
		{
			get { return autoStartSearch; }
		}

		/// <summary>
		/// Gets information about root container.
		/// </summary>
		public ContainerSelectionRootContainerInfo RootContainerInfo
		{
			get { return rootContainerInfo; }
		}

		/// <summary>
		/// Gets information about the default container.
		/// </summary>
		public ContainerSelectionDefaultContainerInfo DefaultContainerInfo
		{
			get { return defaultContainerInfo; }
		}

		/// <summary>
		/// Indicates, whether it should be allowed to select only OU's or others as well.
		/// </summary>
		public bool SelectOrganizationalUnitsOnly
		{
			get { return selectOrganizationalUnitsOnly; }
		}

		/// <summary>
		/// Gets an LDAP filter for a corresponding UI control.
		/// </summary>
		public string LdapFilter
		{
			get { return ldapFilter; }
		}

		/// <summary>
		/// Indicates, whether the default container is forcibly used.
		/// </summary>
		internal bool IsContainerPredefined
		{
			get { return defaultContainerInfo != null && defaultContainerInfo.ForceUseDefaultContainer; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Initializes the container selection control <paramref name="control"/> according to this instance.
		/// </summary>
		public void InitSelectContainerControl(
			ISelectDirectoryContainerControl control,
			bool firstInit
			)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			// Only without a root container: a configured root is searched from its own path and
			// needs no bindable domain.
			if (rootContainerInfo == null
				&& !IsAnyManagedDomainBindable(control.Context))
			{
				// If there are no accessible domains, make list view the default mode.
				if (firstInit)
				{
					control.Mode = SelectDirectoryContainerMode.ListView;
				}
			}

			control.CustomSearchFilter = ldapFilter;
			control.AutoStartSearch = autoStartSearch;
			control.ShowOUOnly = selectOrganizationalUnitsOnly;

			if (rootContainerInfo != null)
			{
				string rootPath = rootContainerInfo.RootContainerPath.ToString();

				// The same single root is used for both list and tree views so that the two show
				// the same scope.
				string[] paths = new string[] { rootPath };

				control.ListViewCustomSearchRootPaths = paths;
				control.TreeViewCustomSearchRootPaths = paths;
				control.CanCustomSearchRootBeSelected = rootContainerInfo.CanRootContainerBeSelected;

				if (firstInit)
				{
					// When first initializing, set the search base object path to the custom root container.
					control.SearchBaseObjectPath = rootPath;
				}
			}

			if (firstInit && defaultContainerInfo != null)
			{
				control.SelectedContainerPath = defaultContainerInfo.DefaultContainerPath.ToString();
			}
		}
		#endregion


		#region Private helpers
		/// <summary>
		/// Determines whether any domain is available for binding in the obtained context.
		/// </summary>
		/// <param name="context">The current active context.</param>
		/// <returns>
		/// <see langword="true"/> if any domain is available for binding in
		/// the current context; otherwise, <see langword="false"/>.
		/// </returns>
		private static bool IsAnyManagedDomainBindable(IHttpContext context)
		{
			ManagedDomainCache domainCache = new ManagedDomainCache(context);

			foreach (ManagedDomain domain in domainCache.GetDomains(true))
			{
				if (domain.IsDefaultContextBindable)
				{
					return true;
				}
			}

			return false;
		}
		#endregion


		#region Static fields
		/// <summary>
		/// No root, no default, all container types, no filter, search started automatically.
		/// </summary>
		internal static readonly ContainerSelectionInfo DefaultValue =
			new ContainerSelectionInfo
				(
				null,
				null,
				false,
				null
				);
		#endregion
	}
}

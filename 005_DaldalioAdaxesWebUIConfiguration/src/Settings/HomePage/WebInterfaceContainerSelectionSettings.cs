/*
 * Keeps an editable copy of the container-selection options for a home page element. Setting
 * ConfigurationObject attaches a ContainerSelectionElement. Load copies its seven values into
 * fields. IsModified compares those fields with the element, and Save writes them back. CopyTo
 * copies only the buffered values to another instance of the same type and leaves the target's
 * attached element alone.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceContainerSelectionSettings : WebInterfaceSettingsImpl
	{
		/// <summary>
		/// The attached element. It stays null until ConfigurationObject is set, or until Save
		/// creates one.
		/// </summary>
		private ContainerSelectionElement containerSelectionElement;

		/// <summary>
		/// Buffered values: property setters change only these fields, and the element sees them
		/// only when Save runs.
		/// </summary>
		private string defaultContainerDN;
		private bool forceUseDefaultContainer;
		private bool selectOrganizationalUnitsOnly;
		private string ldapFilter;
		private string rootContainerDn;
		private bool canRootContainerBeSelected;

		#region Construction

		public WebInterfaceContainerSelectionSettings( string configurationType )
			: base( configurationType )
		{
		}

		#endregion

		public string DefaultContainerDn
		{
			get { return this.defaultContainerDN; }
			set
			{
				this.defaultContainerDN = value;
			}
		}

		public bool ForceUseDefaultContainer
		{
			get { return this.forceUseDefaultContainer; }
			set
			{
				this.forceUseDefaultContainer = value;
			}
		}

		public bool SelectOrganizationalUnitsOnly
		{
			get { return this.selectOrganizationalUnitsOnly; }
			set
			{
				this.selectOrganizationalUnitsOnly = value;
			}
		}

		public string LdapFilter
		{
			get { return this.ldapFilter; }
			set
			{
				this.ldapFilter = value;
			}
		}

		public string RootContainerDN
		{
			get { return this.rootContainerDn; }
			set
			{
				this.rootContainerDn = value;
			}
		}

		public bool CanRootContainerBeSelected
		{
			get { return this.canRootContainerBeSelected; }
			set
			{
				this.canRootContainerBeSelected = value;
			}
		}

        /// <summary>
        /// Buffered like the fields above, but held in an auto-property, so Load, Save and CopyTo
        /// go through the property.
        /// </summary>
        public bool AutoStartSearch { get; set; }

		#region Implementation

		///<summary>
		/// Configuration object.
		///</summary>
		public override object ConfigurationObject
		{
			get
			{
				return this.containerSelectionElement;
			}

			set
			{
				// A value of the wrong type becomes null here, so the field is cleared before the
				// helper reports the cast error.
				this.containerSelectionElement = value as ContainerSelectionElement;

				if ( this.containerSelectionElement == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ContainerSelectionElement));
				}
			}
		}


		/// <summary>
		/// Comparison of current and buffered settings.
		/// </summary>
		public override bool IsModified()
		{
			// With no element attached, the settings always count as modified, so an unattached
			// instance reports changes to save.
			if ( this.containerSelectionElement == null )
				return true;

			// The default DN is compared case-insensitively, so "OU=Sales,DC=x" equals
			// "ou=sales,dc=x". The filter and root DN are compared ordinally and case-sensitively.
			// The last clause, !AutoStartSearch == element value, is true exactly when the two
			// booleans differ.
			if ( !StringComparer.OrdinalIgnoreCase.Equals( this.defaultContainerDN, this.containerSelectionElement.DefaultContainerDN ) ||
			     this.forceUseDefaultContainer != this.containerSelectionElement.ForceUseDefaultContainer ||
			     this.selectOrganizationalUnitsOnly != this.containerSelectionElement.SelectOrganizationalUnitsOnly ||
			     String.CompareOrdinal( this.ldapFilter, this.containerSelectionElement.LdapFilter ) != 0 ||
			     String.CompareOrdinal( this.rootContainerDn, this.containerSelectionElement.RootContainerDN ) != 0 ||
			     this.canRootContainerBeSelected != this.containerSelectionElement.CanRootContainerBeSelected ||
				 ! this.AutoStartSearch == this.containerSelectionElement.AutoStartSearch)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Load configuration settings (Accept operation).
		/// </summary>
		/// <exception cref="InvalidOperationException"><c>InvalidOperationException</c>.</exception>
		public override void Load()
		{
			// Load needs an attached element and does not create one.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.containerSelectionElement);

			this.defaultContainerDN = this.containerSelectionElement.DefaultContainerDN;
			this.forceUseDefaultContainer = this.containerSelectionElement.ForceUseDefaultContainer;
			this.selectOrganizationalUnitsOnly = this.containerSelectionElement.SelectOrganizationalUnitsOnly;
			this.ldapFilter = this.containerSelectionElement.LdapFilter;
			this.rootContainerDn = this.containerSelectionElement.RootContainerDN;
			this.canRootContainerBeSelected = this.containerSelectionElement.CanRootContainerBeSelected;
		    this.AutoStartSearch = this.containerSelectionElement.AutoStartSearch;
		}


		/// <summary>
		/// Save configuration settings (Commit operation).
		/// </summary>
		public override void Save()
		{
			// Unlike Load, Save creates a new element when none is attached, so it works on a
			// fresh instance. The new element is then returned by ConfigurationObject.
			if ( this.containerSelectionElement == null )
			{
				this.containerSelectionElement = new ContainerSelectionElement();
			}

			this.containerSelectionElement.DefaultContainerDN = this.defaultContainerDN;
			this.containerSelectionElement.ForceUseDefaultContainer = this.forceUseDefaultContainer;
			this.containerSelectionElement.SelectOrganizationalUnitsOnly = this.selectOrganizationalUnitsOnly;
			this.containerSelectionElement.LdapFilter = this.ldapFilter;
			this.containerSelectionElement.RootContainerDN = this.rootContainerDn;
			this.containerSelectionElement.CanRootContainerBeSelected = this.canRootContainerBeSelected;
		    this.containerSelectionElement.AutoStartSearch = this.AutoStartSearch;
		}


		public override void CopyTo( object copy )
		{
			// A target of any other type is ignored without error. Only buffered values are
			// copied, so the target stays bound to its own element.
			var dst = copy as WebInterfaceContainerSelectionSettings;
			if ( dst == null )
				return;

			dst.defaultContainerDN = this.defaultContainerDN;
			dst.forceUseDefaultContainer = this.forceUseDefaultContainer;
			dst.selectOrganizationalUnitsOnly = this.selectOrganizationalUnitsOnly;
			dst.ldapFilter = this.ldapFilter;
			dst.rootContainerDn = this.rootContainerDn;
			dst.canRootContainerBeSelected = this.canRootContainerBeSelected;
		    dst.AutoStartSearch = this.AutoStartSearch;
		}

		#endregion
	}
}

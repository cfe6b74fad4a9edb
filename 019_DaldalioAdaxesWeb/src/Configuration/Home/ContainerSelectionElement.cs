using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures how a container in Active Directory will be selected for the user.
    /// </summary>
    public class ContainerSelectionElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a distinguished name of an Active Directory container.
        /// Selection is limited to objects within the distinguished name.
        /// <para/>
        /// If empty, the entire domain will be available for selection.
        /// </summary>
        [ConfigurationProperty("rootContainerDN")]
        public string RootContainerDN
        {
            get
            {
                return (string)this["rootContainerDN"];
            }
            set
            {
                this["rootContainerDN"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the object represented by the <see cref="RootContainerDN"/> 
        /// can be selected by the user.
        /// </summary>
        [ConfigurationProperty("canRootContainerBeSelected", DefaultValue = true)]
        public bool CanRootContainerBeSelected
        {
            get
            {
                // Reads as true when the attribute is absent, so the root container can be
                // selected unless this is turned off.
                return (bool)this["canRootContainerBeSelected"];
            }
            set
            {
                this["canRootContainerBeSelected"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a distinguished name of an Active Directory container
        /// which will be selected for use if the user has not yet selected anything 
        /// or if <see cref="ForceUseDefaultContainer"/> is set to <B>true</B>.
        /// </summary>
        [ConfigurationProperty("defaultContainerDN")]
        public string DefaultContainerDN
        {
            get
            {
                return (string)this["defaultContainerDN"];
            }
            set
            {
                this["defaultContainerDN"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to force using the container selection specified by <see cref="DefaultContainerDN"/> in this action.
        /// <para/>
        /// If set to <c>true</c>, the user's previous choice of an Active Directory object is to be ignored for this action
        /// and the container selected by <see cref="DefaultContainerDN"/> will be used instead.
        /// <para/>
        /// If set to <c>false</c>, this selection will be used only if the user has not selected any other object yet.   
        /// </summary>
        [ConfigurationProperty("forceUseDefaultContainer")]
        public bool ForceUseDefaultContainer
        {
            get
            {
                // No DefaultValue, so an absent attribute reads as false and the user's earlier
                // choice is kept.
                return (bool)this["forceUseDefaultContainer"];
            }
            set
            {
                this["forceUseDefaultContainer"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether a user can select organization units only or any objects with the container flag set.
        /// </summary>
        [ConfigurationProperty("selectOrganizationalUnitsOnly")]
        public bool SelectOrganizationalUnitsOnly
        {
            get
            {
                // No DefaultValue, so an absent attribute reads as false and any object with the
                // container flag can be selected.
                return (bool)this["selectOrganizationalUnitsOnly"];
            }
            set
            {
                this["selectOrganizationalUnitsOnly"] = value;
            }
        }

        /// <summary>
        /// Gets or sets an LDAP filter to sub-select which container objects are available for this selection.
        /// </summary>
        [ConfigurationProperty("ldapFilter")]
        public string LdapFilter
        {
            get
            {
                // This element does not parse or check the filter text.
                return (string)this["ldapFilter"];
            }
            set
            {
                this["ldapFilter"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to perform search immediately, when the container selection window is opened or not.
        /// </summary>
        [ConfigurationProperty("autoStartSearch", DefaultValue = true)]
        public bool AutoStartSearch
        {
            get
            {
                // Reads as true when absent, unlike ForceUseDefaultContainer and
                // SelectOrganizationalUnitsOnly, which read as false.
                return (bool)this["autoStartSearch"];
            }
            set
            {
                this["autoStartSearch"] = value;
            }
        }
    }
}

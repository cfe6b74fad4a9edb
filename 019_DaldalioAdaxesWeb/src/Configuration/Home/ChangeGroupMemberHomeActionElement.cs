using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures a home action which changes the group membership.
    /// </summary>
    public abstract class ChangeGroupMemberHomeActionElement : TargetObjectHomeActionElement
    {
        /// <summary>
        /// Specifies how a group will be selected for the currently selected user. 
        /// </summary>
        [ConfigurationProperty("groupSelection", IsRequired = true)]
        public GroupSelectionInfoElement GroupSelectionInfo
        {
            get
            {
                // Required, so every derived group membership action fails to load without a
                // groupSelection element.
                return (GroupSelectionInfoElement)this["groupSelection"];
            }
            set
            {
                this["groupSelection"] = value;
            }
        }
    }
}

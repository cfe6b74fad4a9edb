/*
 * Holds two web UI switches for rule-based group membership: whether the last update time is shown
 * and whether an update can be started by hand. Both are direct XML attributes that default to
 * false. A parameterless constructor lets XmlSerializer build the object, and a two-argument one
 * sets both values.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIRuleBasedMembershipSettings : IAdmWebUIRuleBasedMembershipSettings
    {
        private bool isDisplayUpdatedTime;
        private bool isAllowTriggeringUpdateManually;

        public AdmWebUIRuleBasedMembershipSettings()
        {
        }

        /// <summary>
        /// Argument order matches the field order; both are bool, so swapping them would still
        /// compile.
        /// </summary>
        public AdmWebUIRuleBasedMembershipSettings(bool isDisplayUpdatedTime, bool isAllowTriggeringUpdateManually)
        {
            this.isDisplayUpdatedTime = isDisplayUpdatedTime;
            this.isAllowTriggeringUpdateManually = isAllowTriggeringUpdateManually;
        }

        [XmlAttribute("isDisplayUpdatedTime")]
        public bool IsDisplayUpdatedTime
        {
            get { return isDisplayUpdatedTime; }
            set { isDisplayUpdatedTime = value; }
        }

        [XmlAttribute("isAllowTriggeringUpdateManually")]
        public bool IsAllowTriggeringUpdateManually
        {
            get { return isAllowTriggeringUpdateManually; }
            set { isAllowTriggeringUpdateManually = value; }
        }
    }
}

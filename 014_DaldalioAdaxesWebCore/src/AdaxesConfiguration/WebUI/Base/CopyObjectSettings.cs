/*
 * Holds checkbox options for two copy choices, and Json.NET can build it through the two-argument
 * constructor.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class CopyObjectSettings
    {
        private DisplayCheckboxOptions copyGroupMembersOptions;
        /// <summary>
        /// The parameterless constructor keeps this default (checked, editable, visible) and leaves
        /// copyGroupMembersOptions null. The JSON constructor replaces both fields with whatever it
        /// receives, including null.
        /// </summary>
        private DisplayCheckboxOptions copyGroupMembershipOptions = new DisplayCheckboxOptions(
            defaultValue: true,
            isReadOnly: false,
            isHidden: false);

        public CopyObjectSettings()
        { }

        [JsonConstructor]
        public CopyObjectSettings(DisplayCheckboxOptions copyGroupMembersOptions, DisplayCheckboxOptions copyGroupMembershipOptions)
        {
            this.copyGroupMembersOptions = copyGroupMembersOptions;
            this.copyGroupMembershipOptions = copyGroupMembershipOptions;
        }

        public DisplayCheckboxOptions CopyGroupMembersOptions
        {
            get { return copyGroupMembersOptions; }
        }

        public DisplayCheckboxOptions CopyGroupMembershipOptions
        {
            get { return copyGroupMembershipOptions; }
        }
    }
}

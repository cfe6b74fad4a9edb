/*
 * Builds a one-entry dictionary under the key 'accountOptions' that tells the account control bit
 * editor which flags to offer. GetData routes on the object type, matched case-insensitively:
 * users and computers each have their own method, and every other type ends up with zero. Each
 * method then picks the flags by control type and stores them as the enum's general ("G") format
 * string. The dictionaries use a case-insensitive comparer for their keys.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl
{
    /// <summary>
    /// Supplies data for 'user' and 'computer' bit editors
    /// </summary>
    internal static class DataFactory
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Returns a dictionary with the 'accountOptions' value for the specified object type and control type
        /// </summary>
        internal static Dictionary<string, string> GetData(string objectType, WebInterfaceObjectControlType objectControlType)
        {
            // Both null and empty object types throw ArgumentNullException.
            if (String.IsNullOrEmpty(objectType)) {
                throw new ArgumentNullException(nameof(objectType));
            }

            if(string.Equals(objectType, "user", oic)) {
                return GetUserAccountControlData( objectControlType);
            }
            if(string.Equals(objectType, "computer", oic))
            {
                return GetComputerAccountControlData(objectControlType);
            }

            // Any object type other than user or computer ends up here.
            return GetOtherAccountControlData(objectControlType);
        }

        private static Dictionary<string, string> GetUserAccountControlData(WebInterfaceObjectControlType objectControlType)
        {
            var returnedValue = new Dictionary<string, string>(cmp);

            switch (objectControlType)
            {
                case WebInterfaceObjectControlType.Viewer:
                case WebInterfaceObjectControlType.Editor:
                case WebInterfaceObjectControlType.RenameControl:
                    // For these control types the value is the OR of every flag in the user
                    // property set, so each flag in that set is offered.
                    ADS_USER_FLAG_ENUM all = 0;

                    foreach (var val in AccountControlPropertySets.ForUser)
                    {
                        all |= val;
                    }
                    returnedValue["accountOptions"] = all.ToString("G"); ;
                    return returnedValue;

                case WebInterfaceObjectControlType.Creator:

                    // Creation uses this fixed mask instead of the user property set.
                    const uint hardMask = 0x80010042;

                    returnedValue["accountOptions"] = unchecked((ADS_USER_FLAG_ENUM)hardMask).ToString("G"); ;
                    return returnedValue;

                // Control types not listed above get zero, so no flags are offered.
                default:
                    returnedValue["accountOptions"] = ((ADS_USER_FLAG_ENUM)0).ToString("G");
                    return returnedValue;
            }
        }

        private static Dictionary<string, string> GetComputerAccountControlData(WebInterfaceObjectControlType objectControlType)
        {
            var returnedValue = new Dictionary<string, string>(cmp);

            switch (objectControlType)
            {
                case WebInterfaceObjectControlType.Viewer:
                case WebInterfaceObjectControlType.Creator:
                case WebInterfaceObjectControlType.Editor:
                case WebInterfaceObjectControlType.RenameControl:
                    // Creation is treated the same as the other listed control types here, unlike
                    // the user branch.
                    ADS_USER_FLAG_ENUM all = 0;

                    foreach (var val in AccountControlPropertySets.ForComputer)
                    {
                        all |= val;
                    }
                    // Clears the bits of 0x4003000 from the combined set, so those flags are never
                    // offered for computers even if the property set contains them.
                    all &= (ADS_USER_FLAG_ENUM)(~0x4003000);
					returnedValue["accountOptions"] = all.ToString("G"); ;
                    return returnedValue;

                default:
					returnedValue["accountOptions"] = ((ADS_USER_FLAG_ENUM)0).ToString("G");
                    return returnedValue;
            }
        }

        /// <summary>
        /// Every control type, listed or default, gets the same zero value here.
        /// </summary>
        private static Dictionary<string, string> GetOtherAccountControlData(WebInterfaceObjectControlType objectControlType)
        {
            var returnedValue = new Dictionary<string, string>(cmp);

            switch (objectControlType)
            {
                case WebInterfaceObjectControlType.Viewer:
                case WebInterfaceObjectControlType.Creator:
                case WebInterfaceObjectControlType.Editor:
                case WebInterfaceObjectControlType.RenameControl:
                    returnedValue["accountOptions"] = ((ADS_USER_FLAG_ENUM)0).ToString("G");
                    return returnedValue;

                default:
                    returnedValue["accountOptions"] = ((ADS_USER_FLAG_ENUM)0).ToString("G");
                    return returnedValue;
            }
        }

        /// <summary>
        /// Shared by all three builders, so 'accountOptions' can be looked up in any case in every
        /// returned dictionary.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
    }
}

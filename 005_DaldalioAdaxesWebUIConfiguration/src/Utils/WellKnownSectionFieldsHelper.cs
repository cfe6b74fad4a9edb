using System.Collections.Generic;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// The well-known fields a form or view section may hold besides directory properties: the
    /// virtual fields of <see cref="WellKnownDirectoryObjectFields"/> (names with the wkfield-
    /// prefix). No table of which object type and control offer which field, of their display names
    /// or of the properties they stand for stands in the tree, so every field is offered, shown by
    /// its name and stands for no property.
    /// </summary>
    internal static class WellKnownSectionFieldsHelper
    {
        private static readonly string[] fields =
        {
            WellKnownDirectoryObjectFields.Address,
            WellKnownDirectoryObjectFields.PasswordExpiration,
            WellKnownDirectoryObjectFields.ShowCreateMailboxForm,
            WellKnownDirectoryObjectFields.ComputerRole,
            WellKnownDirectoryObjectFields.PrincipalCanJoinComputer,
            WellKnownDirectoryObjectFields.CreateComputerOptions,
        };

        /// <summary>The well-known fields offered for the object type in the control.</summary>
        internal static IList<string> GetWellKnownSectionFields(string objectType, WebInterfaceObjectControlType controlType)
        {
            return new List<string>(fields);
        }

        /// <summary>The display name of a well-known field; false when none is known.</summary>
        internal static bool GetFieldDisplayName(string fieldName, out string displayName)
        {
            displayName = null;
            return false;
        }

        /// <summary>The directory properties the field stands for in a section.</summary>
        internal static string[] GetFieldSubstitutionProperties(string fieldName)
        {
            return new string[0];
        }
    }
}

/*
 * Builds the forms-and-views settings by asking one factory method per directory object type for
 * its configuration and collecting the results into a single array, keeping their listed order and
 * dropping any that come back null.
 */
using System.Linq;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
    internal abstract partial class BuiltinWebInterfaceConfigurationCreator: BuiltinWebInterfaceConfigurationCreatorBase
    {
        /// <summary>
        /// Virtual, so a derived creator can replace the whole set of object types.
        /// </summary>
        protected virtual FormsAndViewsSettingsDto CreateFormsAndViews()
        {
            var formsAndViews = new FormsAndViewsSettingsDto();
            // The resource-mailbox and service-account factories are called once per class name,
            // so each class gets its own entry. A factory that returns null leaves its type out:
            // if two of these fifteen calls return null, ObjectTypes holds thirteen entries.
            formsAndViews.ObjectTypes = new ObjectTypeConfigurationDto[]
            {
                CreateFormsAndViewsForUser(),
                CreateFormsAndViewsForMyAccount(),
                CreateFormsAndViewsForContact(),
                CreateFormsAndViewsForGroup(),
                CreateFormsAndViewsForComputer(),
                CreateFormsAndViewsForOu(),
                CreateFormsAndViewsForContainer(),
                CreateFormsAndViewsForDomainDns(),
                CreateFormsAndViewsForPrinter(),
                CreateFormsAndViewsForLinkedMailbox(),
                CreateFormsAndViewsForResourceMailbox("adm-RoomMailbox"),
                CreateFormsAndViewsForResourceMailbox("adm-EquipmentMailbox"),
                CreateFormsAndViewsForServiceAccount("msDS-ManagedServiceAccount"),
                CreateFormsAndViewsForServiceAccount("msDS-GroupManagedServiceAccount"),
                CreateFormsAndViewsForServiceAccount("msDS-DelegatedManagedServiceAccount"),
            }.Where(i => i != null).ToArray();
            return formsAndViews;
        }
    }
}

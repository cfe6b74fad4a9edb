/*
 * Builds preset DialogData objects that configure a directory object picker for different settings
 * screens. Each factory gets the service for the configuration type from
 * WebInterfaceConfigurationManager. Any exception reported through the error callback is
 * discarded. The factory then fills in which object types the picker offers, pre-selects and
 * excludes, whether a dialog and business units are used, and the texts from Strings.
 * TargetObjectDn(string, string) is the shared single-type builder: the RecipientType overload and
 * CustomCommand route to it, and CustomCommand can also fall back to ADPane. Every call returns a
 * new object with its own arrays, so a caller may change the result without affecting later calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    internal static class Config
    {
        /// <summary>
        /// Case-insensitive comparer used for the user/inetOrgPerson checks and for the unions in
        /// the RecipientType overload, so "User" and "user" count as the same type.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Invariant culture for filling the title and prompt templates, so the formatting does not
        /// depend on the machine's regional settings.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

        #region Predefined

        /// <summary>
        /// Container preset: it offers organizational units and containers, pre-selects only OUs
        /// and excludes inetOrgPerson. It is the only preset here that sets UseDialog to false. The
        /// service is stored exactly as GetService returns it.
        /// </summary>
        internal static DialogData ContainerDn(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = false,
                UseBusinessUnits = false,
                DefaultObjectTypes = new string[] { "organizationalUnit", "container" },
                SelectedObjectTypes = new string[] { "organizationalUnit" },
                ExcludeObjectTypes = new string[] { "inetOrgPerson" },
                DialogTitleText = Strings.ContainerDialogTitleText,
                DialogPromptText = Strings.ContainerDialogPromptText,
                SelectorText = Strings.ContainerSelectorText
            };
            return data;
        }

        /// <summary>
        /// Single-type preset: the given type is the only selected type and the first default type.
        /// User and inetOrgPerson pull each other in, so "user" gives selected [user] and defaults
        /// [user, inetOrgPerson], while "group" gives [group] for both. The check ignores case, but
        /// the type string is stored as passed.
        /// </summary>
        internal static DialogData TargetObjectDn(string configurationType, string objectType)
        {
            List<string> selectedObjectTypes = new List<string>(new string[] { objectType });
            List<string> defaultObjectTypes = new List<string>(new string[] { objectType });
            if (cmp.Equals("user", objectType))
                defaultObjectTypes.Add("inetOrgPerson");
            if (cmp.Equals("inetOrgPerson", objectType))
                defaultObjectTypes.Add("user");
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admService = configManager.GetService(configurationType, delegate(Exception e) { });
            // Schema stays null when no service was obtained, and the display-name helper is then
            // called with a null schema instead of this method failing.
            Daldalio.Adaxes.Interop.Adsi.Schema.IAdmServiceSchema schema = null;
            if (admService != null)
            {
                schema = admService.Schema;
            }
            // This display name fills both the title and the prompt templates, so both texts name
            // the chosen type.
            string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, schema);
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = admService,
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = defaultObjectTypes.ToArray(),
                SelectedObjectTypes = selectedObjectTypes.ToArray(),
                ExcludeObjectTypes = new string[0],
                DialogTitleText = string.Format(ic, Strings.ObjectDnDialogTitleTemplate, objectTypeDisplayName),
                DialogPromptText = string.Format(ic, Strings.ObjectDnDialogPromptTemplate, objectTypeDisplayName),
                SelectorText = string.Empty
            };
            return data;
        }

        /// <summary>
        /// Maps an Exchange recipient kind to a single-type preset; mailbox-enabled and
        /// mail-enabled users share the "user" preset.
        /// </summary>
        internal static DialogData TargetObjectDn(string configurationType, RecipientType recipientType)
        {
            switch (recipientType)
            {
                case RecipientType.MailboxEnabledUser:
                case RecipientType.MailEnabledUser:
                    return TargetObjectDn(configurationType, "user");
                case RecipientType.MailEnabledContact:
                    return TargetObjectDn(configurationType, "contact");
                case RecipientType.MailEnabledGroup:
                    return TargetObjectDn(configurationType, "group");
                case RecipientType.MailEnabledUserAndContact:
                    // Starts from the user preset and adds contact with a case-insensitive Union,
                    // which keeps order and drops duplicates. Selected becomes [user, contact] and
                    // defaults become [user, inetOrgPerson, contact]. The per-type texts are then
                    // replaced with the combined user-or-contact texts.
                    var userDialogData = TargetObjectDn(configurationType, "user");
                    userDialogData.SelectedObjectTypes = userDialogData.SelectedObjectTypes.Union(
                        new[] { "contact" }, cmp).ToArray();
                    userDialogData.DefaultObjectTypes = userDialogData.DefaultObjectTypes.Union(
                        new[] { "contact" }, cmp).ToArray();
                    userDialogData.DialogTitleText = Strings.RecipientUserOrContactDialogTitleText;
                    userDialogData.DialogPromptText = Strings.RecipientUserOrContactDialogPromptText;
                    return userDialogData;
                default:
                    // Any other value, including a number outside the named members, ends here.
                    throw new ArgumentOutOfRangeException("recipientType");
            }
        }

        /// <summary>
        /// Gives the same type lists as TargetObjectDn for "user", selected [user] and defaults
        /// [user, inetOrgPerson], with the user display name in the title and prompt.
        /// </summary>
        internal static DialogData TargetObjectDnMoveMbox(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService admService = configManager.GetService(configurationType, delegate(Exception e) { });
            Daldalio.Adaxes.Interop.Adsi.Schema.IAdmServiceSchema schema = null;
            if (admService != null)
            {
                schema = admService.Schema;
            }
            string objectTypeDisplayName = WebInterfaceSchemaHelper.GetObjectTypeDisplayName("user", schema);
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = admService,
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = new[] { "user", "inetOrgPerson" },
                SelectedObjectTypes = new[] { "user", },
                ExcludeObjectTypes = new string[0],
                DialogTitleText = string.Format(ic, Strings.ObjectDnDialogTitleTemplate, objectTypeDisplayName),
                DialogPromptText = string.Format(ic, Strings.ObjectDnDialogPromptTemplate, objectTypeDisplayName),
                SelectorText = string.Empty
            };
            return data;

        }

        /// <summary>
        /// Nine types offered by the general presets. ADPane offers all of them and MoveDeleteDn
        /// offers them minus the two domain types. Callers only ever receive copies of these
        /// arrays.
        /// </summary>
        private static readonly string[] defaultTypes = new string[] { 
            "builtinDomain", "computer", "contact", "container", "domainDns", "group", "inetOrgPerson", "user", "organizationalUnit" };

        /// <summary>
        /// Types pre-selected by ADPane and MoveDeleteDn; ToArray gives each caller its own copy.
        /// </summary>
        private static readonly string[] defaultSelectedTypes = new string[] { 
            "contact", "computer", "group", "user", "organizationalUnit" };

        /// <summary>
        /// General preset: all nine default types, business units enabled, and the generic pane
        /// title and prompt.
        /// </summary>
        internal static DialogData ADPane(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = true,
                UseBusinessUnits = true,
                DefaultObjectTypes = defaultTypes.ToArray(),
                SelectedObjectTypes = defaultSelectedTypes.ToArray(),
                ExcludeObjectTypes = new string[0],
                DialogTitleText = Strings.ADPaneDialogTitle,
                DialogPromptText = Strings.ADPaneDialogPrompt,
                SelectorText = string.Empty
            };
            return data;
        }

        /// <summary>
        /// A null or empty objectType gives the general ADPane preset with business units switched
        /// off. Any other value goes to the single-type preset.
        /// </summary>
        internal static DialogData CustomCommand(string configurationType, string objectType)
        {
            if (string.IsNullOrEmpty(objectType))
            {
                var data = ADPane(configurationType);
                data.UseBusinessUnits = false;
                return data;
            }
            return TargetObjectDn(configurationType, objectType);
        }

        /// <summary>
        /// Offers users and computers with only user pre-selected, using the generic pane texts.
        /// </summary>
        public static DialogData AccountDn(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = new[]{ "user", "computer" },
                SelectedObjectTypes = new[] { "user" },
                ExcludeObjectTypes = new string[0],
                DialogTitleText = Strings.ADPaneDialogTitle,
                DialogPromptText = Strings.ADPaneDialogPrompt,
                SelectorText = string.Empty
            };
            return data;
        }

        public static DialogData SendSMSDn(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            // One literal feeds both lists, and ToArray gives each property its own array, so
            // later edits to one list do not change the other.
            string[] userContact = new string[] { "user", "contact" };
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = userContact.ToArray(),
                SelectedObjectTypes = userContact.ToArray(),
                    ExcludeObjectTypes = new string[0],
                DialogTitleText = Strings.ADPaneDialogTitle,
                DialogPromptText = Strings.ADPaneDialogPrompt,
                SelectorText = string.Empty
            };
            return data;
        }

        /// <summary>
        /// Except removes builtinDomain and domainDns and leaves the other seven types in their
        /// original order. Pre-selection matches ADPane, and inetOrgPerson is listed in
        /// ExcludeObjectTypes.
        /// </summary>
        public static DialogData MoveDeleteDn(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = defaultTypes.Except(new[]{"builtinDomain", "domainDns" }).ToArray(),
                SelectedObjectTypes = defaultSelectedTypes.ToArray(),
                ExcludeObjectTypes = new string[] { "inetOrgPerson" },
                DialogTitleText = Strings.ADPaneDialogTitle,
                DialogPromptText = Strings.ADPaneDialogPrompt,
                SelectorText = string.Empty
            };
            return data;
        }

        /// <summary>
        /// Offers user, contact, group and computer, pre-selects only user, and excludes
        /// inetOrgPerson.
        /// </summary>
        public static DialogData AddRemoveToGroupDn(string configurationType)
        {
            WebInterfaceConfigurationManager configManager = WebInterfaceConfigurationManager.Instance;
            string[] selectedTypes = new string[] { "user", "contact", "group", "computer" };
            DialogData data = new DialogData
            {
                ConfigType = configurationType,
                AdmService = configManager.GetService(configurationType, delegate(Exception e) { }),
                UseDialog = true,
                UseBusinessUnits = false,
                DefaultObjectTypes = selectedTypes.ToArray(),
                SelectedObjectTypes = new[] { "user" },
                ExcludeObjectTypes = new string[] { "inetOrgPerson" },
                DialogTitleText = Strings.ADPaneDialogTitle,
                DialogPromptText = Strings.ADPaneDialogPrompt,
                SelectorText = string.Empty
            };
            return data;
        }

        #endregion Predefined
    }
}

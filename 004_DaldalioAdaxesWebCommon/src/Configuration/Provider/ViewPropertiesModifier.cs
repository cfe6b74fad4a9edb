/*
 * Fills in defaults in the forms and views of a web UI type configuration. Directory property
 * items that lack parameters get preset parameters chosen by property name. Exchange property
 * sections get their recipient-type list rebuilt to match the object type. The walk covers enabled
 * top-level actions and enabled actions inside enabled groups whose customization overrides
 * defaults. It also covers the details, create, modify and rename views of every configured object
 * type. Configurations of any other type are left as they are.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
    using Daldalio.Adaxes.Web.Common.Configuration;
    using Daldalio.Adaxes.Web.Common.Configuration.Actions;
    using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
    using Daldalio.Adaxes.Web.Common.Configuration.Base;
    using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
    using Daldalio.Adaxes.Web.Common.Configuration.Sections;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class ViewPropertiesModifier : WebUIConfigurationModifier
    {
        private const string id = "ViewPropertiesModifier";

        /// <summary>
        /// Returns the key under which the provider stores this modifier's tracker state.
        /// </summary>
        public override string Id
        {
            get
            {
                return "ViewPropertiesModifier";
            }
        }

        public override void ModifyConfiguration(WebUIConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            // The cast below relies on this check; any other configuration type returns untouched.
            if (configuration.ConfigurationType != WebUIConfigurationType.WebUIType)
            {
                return;
            }
            WebUITypeConfiguration configuration2 = (WebUITypeConfiguration)configuration;
            this.ApplyModificationsToActions(configuration2.ActionsSettings);
            this.ApplyModificationsToFormsAndViews(configuration2.ManagementFormsViewsSettings);
        }

        private void ApplyModificationsToActions(ActionsSettings actionsSettings)
        {
            // Top-level actions are processed without a group check; ProcessAction still skips
            // actions that are themselves disabled.
            foreach (WebUIAction action in actionsSettings.Actions)
            {
                this.ProcessAction(action);
            }
            foreach (ActionGroup group in actionsSettings.Groups)
            {
                // Actions in a disabled group are left untouched even when the action itself is
                // enabled.
                if (group.Enabled)
                {
                    foreach (WebUIAction action2 in group.Actions)
                    {
                        this.ProcessAction(action2);
                    }
                }
            }
        }

        private void ApplyModificationsToFormsAndViews(ManagementFormsViewsSettings settings)
        {
            foreach (ObjectTypeConfiguration configuration in settings.ObjectTypes)
            {
                // All four views of every object type are processed, with no enabled check at this
                // level.
                this.InitViewCustomization(configuration.DetailsView.Sections, configuration.ObjectType);
                this.InitViewCustomization(configuration.CreateView.Sections, configuration.ObjectType);
                this.InitViewCustomization(configuration.ModifyView.Sections, configuration.ObjectType);
                this.InitViewCustomization(configuration.RenameView.Sections, configuration.ObjectType);
            }
        }

        private void ProcessAction(WebUIAction action)
        {
            // Stays null for action types other than create, modify, copy and view, so such
            // actions get no changes.
            ViewCustomization customization = null;
            string objectType = null;
            if (action.Enabled)
            {
                // Each cast assumes the ActionType matches the concrete class; an action whose
                // type and class disagree would throw InvalidCastException.
                switch (action.ActionType)
                {
                    case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE:
                    {
                        CreateObjectAction action2 = (CreateObjectAction)action;
                        customization = action2.FormCustomization;
                        objectType = action2.ObjectType;
                        break;
                    }
                    case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY:
                    {
                        ModifyObjectAction action3 = (ModifyObjectAction)action;
                        customization = action3.FormCustomization;
                        objectType = action3.ObjectType;
                        break;
                    }
                    case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY:
                    {
                        CopyObjectAction action4 = (CopyObjectAction)action;
                        customization = action4.FormCustomization;
                        objectType = action4.ObjectType;
                        break;
                    }
                    case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW:
                    {
                        ViewObjectAction action5 = (ViewObjectAction)action;
                        customization = action5.ViewCustomization;
                        objectType = action5.ObjectType;
                        break;
                    }
                }
                // Only a customization that overrides defaults carries its own view sections;
                // otherwise the action is left alone.
                if ((customization != null) && customization.OverrideDefaults)
                {
                    this.InitViewCustomization(customization.CustomizedView.Sections, objectType);
                }
            }
        }

        /// <summary>
        /// Items that already have Parameters are kept as they are; only null ones are filled, and
        /// names not listed below stay null. Each item gets its own new parameters instance, so no
        /// two items share one.
        /// </summary>
        private void InitDefaultParameters(ReadOnlyCollection<DirectoryPropertiesSectionItem> items)
        {
            foreach (DirectoryPropertiesSectionItem item in items)
            {
                if (item.Parameters != null)
                {
                    continue;
                }
                switch (item.Name)
                {
                    case "manager":
                    case "assistant":
                    case "secretary":
                    case "directReports":
                        // The presets differ only in the nine booleans after the leading false and
                        // null, and in the string array. Every preset shares the same trailing
                        // false, null, true and a column customization built from false and null.
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, true, true, false, false, true, false, new string[0], false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "homeMDB":
                        // Unlike the manager group, this preset passes a one-entry string array
                        // instead of an empty one.
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, false, false, false, false, false, false, new string[] { "msExchPrivateMDB" }, false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "memberOf":
                    case "defaultGroup":
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, false, false, true, true, false, false, new string[0], false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "managedBy":
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, true, true, true, true, false, false, new string[0], false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "member":
                        // Sets all nine middle booleans to true, with an empty string array;
                        // seeAlso and managedObjects below use the same flags but a one-entry
                        // array.
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, true, true, true, true, true, true, new string[0], false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "seeAlso":
                    case "managedObjects":
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, true, true, true, true, true, true, new string[] { "organizationalUnit" }, false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "physicalLocationObject":
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, false, false, false, false, false, false, new string[] { "physicalLocation" }, false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                    case "domainID":
                        item.Parameters = new DirectoryPropertiesSectionItemDNParams(false, null, true, false, false, false, false, false, false, new string[] { "domain" }, false, null, true, new ColumnSettingsCustomization(false, null));
                        break;
                }
            }
        }

        /// <summary>
        /// Properties sections get default item parameters, and Exchange properties sections get
        /// their recipient types rebuilt for objectType. Every other section type is skipped.
        /// </summary>
        private void InitViewCustomization(ReadOnlyCollection<DirectoryObjectViewSection> sections, string objectType)
        {
            foreach (DirectoryObjectViewSection section in sections)
            {
                switch (section.SectionType)
                {
                    case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_PROPERTIES:
                    {
                        DirectoryPropertiesSection section2 = (DirectoryPropertiesSection)section;
                        this.InitDefaultParameters(section2.Items);
                        break;
                    }
                    case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_EXCH_PROPERTIES:
                    {
                        ExchangePropertiesSection section3 = (ExchangePropertiesSection)section;
                        // Replaces the section's array with a newly built one instead of editing
                        // the old array.
                        section3.RecipientTypeSettings = this.GetObjectTypeRecipientTypeOnly(objectType, section3.RecipientTypeSettings);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list in the order given by GetRecipientTypesForObjectType. Existing
        /// settings are reused by recipient type, and a missing type gets a new entry with false
        /// and empty settings. Settings for types that do not fit the object type are dropped.
        /// Example: "user" with only Mailbox configured gives MailUser (new), Mailbox (kept),
        /// MailShared (new). "contact" with Mailbox and Contact gives only Contact.
        /// </summary>
        private ExchangePropertiesSettingsRecipientType[] GetObjectTypeRecipientTypeOnly(string objectType, ExchangePropertiesSettingsRecipientType[] recipientTypeSettings)
        {
            Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, ExchangePropertiesSettingsRecipientType> dictionary = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, ExchangePropertiesSettingsRecipientType>(recipientTypeSettings.Length);
            foreach (ExchangePropertiesSettingsRecipientType type in recipientTypeSettings)
            {
                // Dictionary.Add throws ArgumentException if two input entries share a recipient
                // type, so the input must have unique types.
                dictionary.Add(type.RecipientType, type);
            }
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] recipientTypesForObjectType = this.GetRecipientTypesForObjectType(objectType);
            List<ExchangePropertiesSettingsRecipientType> list = new List<ExchangePropertiesSettingsRecipientType>();
            foreach (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType in recipientTypesForObjectType)
            {
                ExchangePropertiesSettingsRecipientType item;
                if (!dictionary.TryGetValue(recipientType, out item))
                {
                    item = new ExchangePropertiesSettingsRecipientType(false, recipientType, new ExchangePropertiesSettings());
                }
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Uses case-sensitive ordinal string comparison. A null or unrecognized object type gives
        /// an empty array, which leaves the Exchange section with no recipient types.
        /// </summary>
        private ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] GetRecipientTypesForObjectType(string objectType)
        {
            List<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM> list = new List<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM>();
            string str = objectType;
            if (str != null)
            {
                // user, inetOrgPerson and adm-WebUIMyAccount all fall to the else branch and share
                // the same three recipient types.
                if ((!(str == "user") && !(str == "inetOrgPerson")) && !(str == "adm-WebUIMyAccount"))
                {
                    if (str == "contact")
                    {
                        list.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_CONTACT);
                    }
                    else if (str == "group")
                    {
                        list.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_DISTLIST);
                    }
                    else if (str == "adm-RoomMailbox")
                    {
                        list.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_ROOM);
                    }
                    else if (str == "adm-EquipmentMailbox")
                    {
                        list.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_EQUIPMENT);
                    }
                    else if (str == "adm-LinkedMailbox")
                    {
                        list.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_LINKED);
                    }
                }
                else
                {
                    list.AddRange(new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] { ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_USER, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAILBOX, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_MAIL_SHARED });
                }
            }
            return list.ToArray();
        }
    }
}

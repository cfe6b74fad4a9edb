/*
 * Converts quick-select filter settings between the management-side web UI type configuration and
 * the web-side QuickSelectFilterSettings model. Reading lays any stored items over a fixed table
 * of twelve defaults, so the result always holds exactly one filter item and one select item per
 * default ID, sorted by the nested comparer. Writing goes the other way: items equal to their
 * default are reset and the rest are set, so the stored configuration keeps only deviations. Both
 * directions need the IAdmWebUITypeConfiguration2 interface; without it reading yields pure
 * defaults while writing throws NotSupportedException. The two static default dictionaries are
 * shared by all instances and only read after type initialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    [ServiceRegistration(typeof(IConfigurationConverter))]
    [ServiceRegistration(typeof(IQuickSelectFilterSettingsConverter))]
    public class QuickSelectFilterSettingsConverter : WebUITypeConfigurationConverter, IQuickSelectFilterSettingsConverter
    {
        /// <summary>
        /// Built by the same factory as defaultSelectItems, so both tables have equal contents but
        /// are separate instances, one for the filter list and one for the select list.
        /// </summary>
        private static readonly Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultFilterItems = CreateDefaultItems();
        private static readonly Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultSelectItems = CreateDefaultItems();


        public QuickSelectFilterSettingsConverter(ConfigurationConverterContext context)
            : base(context)
        {            
        }


        #region IQuickSelectFilterSettingsConverter Members

        /// <summary>
        /// Throws on null; a configuration without the newer interface still returns a full
        /// settings object made of defaults.
        /// </summary>
        public QuickSelectFilterSettings ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            IAdmWebUIQuickSelectFilterSettings source = GetAdmWebUIQuickSelectFilterSettings(configuration);
            return CreateQuickSelectFilterSettings(source);
        }


        /// <summary>
        /// Fills target.QuickSelectFilterSettings using the same merge as the public overload.
        /// </summary>
        protected override void ConvertFromAdmConfiguration(IAdmWebUITypeConfiguration source, WebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            IAdmWebUIQuickSelectFilterSettings admSettings = GetAdmWebUIQuickSelectFilterSettings(source);
            target.QuickSelectFilterSettings = CreateQuickSelectFilterSettings(admSettings);
        }

        protected override void ConvertToAdmConfiguration(WebUITypeConfigurationParameters source, IAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // A null settings object means nothing to write, so the stored configuration is left
            // untouched rather than reset.
            var newSettings = source.QuickSelectFilterSettings;
            if (newSettings == null)
            {
                return;
            }

            // Unlike reading, writing cannot fall back to defaults, so a service lacking the newer
            // interface is reported with its DNS host name in the message.
            IAdmWebUITypeConfiguration2 configuration2 = GetAdmConfiguration2(target);
            if (configuration2 == null)
            {
                throw new NotSupportedException(
                    string.Format(CultureInfo.CurrentCulture,
                    Strings.AdaxesServiceNotSupportFeatureTemplate,
                    Context.Service.DnsHostName));
            }
            // The fetched settings object is edited item by item below and then assigned back
            // through the property once all changes are made.
            IAdmWebUIQuickSelectFilterSettings admSettings = configuration2.QuickSelectFilterSettings;
            foreach (var filterItem in newSettings.FilterItems)
            {
                // A null result means the item matches its default or has no default, so the
                // stored override is reset instead of set. For example, ADMIN_MANAGED with Enabled
                // true, Priority 10, InMore false equals its default and is reset; with Priority
                // 15 it is stored via SetFilterItem.
                var admItem = ConvertToAdmItem(filterItem, defaultFilterItems);
                if (admItem == null)
                {
                    admSettings.ResetFilterItem(filterItem.ItemId);
                }
                else
                {
                    admSettings.SetFilterItem(admItem);
                }
            }
            foreach (var selectItem in newSettings.SelectItems)
            {
                // Same rule as the filter loop, but checked against the select-item defaults and
                // applied with the select-item methods.
                var admItem = ConvertToAdmItem(selectItem, defaultSelectItems);
                if (admItem == null)
                {
                    admSettings.ResetSelectItem(selectItem.ItemId);
                }
                else
                {
                    admSettings.SetSelectItem(admItem);
                }
            }

            configuration2.QuickSelectFilterSettings = admSettings;
        }

        #endregion


        #region Private Members

        /// <summary>
        /// Copies the four fields one to one; admItem must not be null, which
        /// CreateQuickSelectFilterSettings ensures before calling.
        /// </summary>
        private static QuickSelectFilterItem ConvertFromAdmItem(IAdmWebUIQuickSelectFilterItem admItem)
        {
            return new QuickSelectFilterItem(admItem.ItemId, admItem.Enabled, admItem.Priority, admItem.InMore);
        }

        /// <summary>
        /// Returns the item to store, or null when it should be reset.
        /// </summary>
        private static IAdmWebUIQuickSelectFilterItem ConvertToAdmItem(
                    QuickSelectFilterItem item,
                    IDictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultItems)
        {
            QuickSelectFilterItem defaultItem;
            // An ID missing from the default table is never written, only reset.
            if (!defaultItems.TryGetValue(item.ItemId, out defaultItem))
            {
                return null;
            }
            // The comparison is done with QuickSelectFilterItem.Equals.
            if (defaultItem.Equals(item))
            {
                return null;
            }

            return new AdmWebUIQuickSelectFilterItem(item.ItemId, item.Enabled, item.Priority, item.InMore);
        }

        /// <summary>
        /// Twelve entries, all enabled, with priorities 10 to 120 in steps of 10; the first five
        /// are not InMore and the last seven are. Dictionary.Add throws on a repeated ID, which
        /// would fail the static field initializers and so the whole type.
        /// </summary>
        private static Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> CreateDefaultItems()
        {
            QuickSelectFilterItem[] defaultItemArray = new[]
            {
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_ADMIN_MANAGED, true, 10, false),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXCHANGE_MAILSTORE, true, 20, false),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXCHANGE_MAILSTORE_GROUP, true, 30, false),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXCHANGE_MAILSTORE_SET, true, 40, false),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXCHANGE_MAILSTORE_SET_GROUP, true, 50, false),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_INACTIVE, true, 60, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXPIRED, true, 70, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_EXPIRING, true, 80, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PWD_NOT_REQUIRED, true, 90, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PWD_EXPIRED, true, 100, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PWD_NEVER_EXPIRES, true, 110, true),
                new QuickSelectFilterItem (ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_LOCKED, true, 120, true)
            };

            Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultItems = new Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem>();
            foreach (var defaultItem in defaultItemArray)
            {
                defaultItems.Add(defaultItem.ItemId, defaultItem);
            }

            return defaultItems;
        }

        /// <summary>
        /// The loops run over the default keys, so stored items whose IDs are absent from the
        /// defaults are never read and the output size is always the default count. A null
        /// admSettings gives the defaults unchanged.
        /// </summary>
        private static QuickSelectFilterSettings CreateQuickSelectFilterSettings(IAdmWebUIQuickSelectFilterSettings admSettings)
        {
            var itemComparer = new QuickSelectFilterItemComparer();

            List<QuickSelectFilterItem> filterItemList = new List<QuickSelectFilterItem>(defaultFilterItems.Count);
            foreach (var defaultItem in defaultFilterItems)
            {
                // A null from GetFilterItem is taken to mean no stored override, so the default
                // entry is used.
                var admItem = (admSettings == null) ? null : admSettings.GetFilterItem(defaultItem.Key);
                if (admItem == null)
                {
                    filterItemList.Add(defaultItem.Value);
                }
                else
                {
                    filterItemList.Add(ConvertFromAdmItem(admItem));
                }
            }
            // Dictionary enumeration order is not a display order, so the list is sorted
            // explicitly.
            filterItemList.Sort(itemComparer);

            List<QuickSelectFilterItem> selectItemList = new List<QuickSelectFilterItem>(defaultSelectItems.Count);
            foreach (var defaultItem in defaultSelectItems)
            {
                var admItem = (admSettings == null) ? null : admSettings.GetSelectItem(defaultItem.Key);
                if (admItem == null)
                {
                    selectItemList.Add(defaultItem.Value);
                }
                else
                {
                    selectItemList.Add(ConvertFromAdmItem(admItem));
                }
            }
            selectItemList.Sort(itemComparer);

            // The constructor takes the select items first and the filter items second.
            return new QuickSelectFilterSettings(selectItemList.ToArray(), filterItemList.ToArray());
        }

        /// <summary>
        /// Returns null when the configuration does not expose IAdmWebUITypeConfiguration2, which
        /// callers treat as no stored settings.
        /// </summary>
        private static IAdmWebUIQuickSelectFilterSettings GetAdmWebUIQuickSelectFilterSettings(IAdmWebUITypeConfiguration configurationSettings)
        {
            IAdmWebUITypeConfiguration2 configuration2 =
                GetAdmConfiguration2(configurationSettings);

            IAdmWebUIQuickSelectFilterSettings admSettings = null;
            if (configuration2 != null)
            {
                admSettings = configuration2.QuickSelectFilterSettings;
            }

            return admSettings;
        }

        #endregion


        #region Nested Types

        /// <summary>
        /// Orders items that are not InMore before InMore items, and by ascending Priority within
        /// each group.
        /// </summary>
        private class QuickSelectFilterItemComparer :
            Comparer<QuickSelectFilterItem>
        {
            public override int Compare(QuickSelectFilterItem x, QuickSelectFilterItem y)
            {
                // The InMore flag decides the order before priority; for example Priority 120 with
                // InMore false sorts ahead of Priority 60 with InMore true.
                if (x.InMore != y.InMore)
                {
                    if (!x.InMore)
                    {
                        return -1;
                    }
                    return 1;
                }

                // The difference of priorities gives the sign; for example 10 against 20 returns
                // -10, so the priority 10 item comes first.
                return x.Priority - y.Priority;
            }
        }

        #endregion
    }
}

/*
 * Translates quick-select filter settings in both directions between the service's type
 * configuration and the web configuration parameters. Reading takes each of the twelve built-in
 * item ids, uses the stored item when one exists and the default otherwise, then sorts. Writing
 * stores only items that differ from their default and resets the rest. Both directions need the
 * extended interface from GetAdmConfiguration2: without it, reading yields pure defaults and
 * writing throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using AdsiAdmWebUITypeConfiguration = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration;
using AdsiAdmWebUITypeConfiguration2 = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.IAdmWebUITypeConfiguration2;
using AdmWebUIQuickSelectFilterSettings = Daldalio.Adaxes.Web.Common.Configuration.Browsing.QuickSelectFilterSettings;
using AdsiAdmWebUIQuickSelectFilterItem = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterItem;
using AdmWebUITypeConfigurationParameters = Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
    public class QuickSelectFilterSettingsConverter : WebUITypeConfigurationConverter
    {
        /// <summary>
        /// Built once by separate CreateDefaultItems calls, so the two dictionaries are equal in
        /// content but distinct. They serve as the fallback when reading and as the baseline when
        /// writing.
        /// </summary>
        private static readonly Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultFilterItems = CreateDefaultItems();
        private static readonly Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultSelectItems = CreateDefaultItems();

        /// <summary>
        /// Orders items with InMore false before those with InMore true, then by ascending
        /// Priority. Example: InMore false with Priority 50 sorts before InMore true with Priority
        /// 5. Ties compare as 0, and List.Sort does not keep their input order.
        /// </summary>
        private class QuickSelectFilterItemComparer : Comparer<QuickSelectFilterItem>
        {
            public override int Compare(QuickSelectFilterItem x, QuickSelectFilterItem y)
            {
                if (x.InMore != y.InMore)
                {
                    return x.InMore ? 1 : -1;
                }

                return x.Priority - y.Priority;
            }
        }

        public QuickSelectFilterSettingsConverter(ConfigurationConverterContext context) : base(context)
        {
        }

        protected override void ConvertFromAdmConfiguration(AdsiAdmWebUITypeConfiguration source, AdmWebUITypeConfigurationParameters target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var comparer = new QuickSelectFilterItemComparer();

            // Null when the source lacks the extended interface; admSettings then stays null and
            // every item falls back to its default.
            var source2 = GetAdmConfiguration2(source);

            IAdmWebUIQuickSelectFilterSettings admSettings = null;
            if (source2 != null)
            {
                admSettings = source2.QuickSelectFilterSettings;
            }

            var filterItems = new List<QuickSelectFilterItem>(defaultFilterItems.Count);
            // Only the twelve default ids are looked up, so a stored item with any other id is
            // ignored, and the result has exactly one entry per default id.
            foreach (var pair in defaultFilterItems)
            {
                IAdmWebUIQuickSelectFilterItem admItem = null;
                if (admSettings != null)
                {
                    admItem = admSettings.GetFilterItem(pair.Key);
                }
                // A null lookup result means no stored override for this id, so the built-in
                // default is used.
                if (admItem == null)
                {
                    filterItems.Add(pair.Value);
                }
                else
                {
                    filterItems.Add(ConvertFromAdmItem(admItem));
                }
            }
            // Sorting makes the final order depend only on InMore and Priority, not on dictionary
            // enumeration order.
            filterItems.Sort(comparer);

            var selectItems = new List<QuickSelectFilterItem>(defaultSelectItems.Count);
            foreach (var pair in defaultSelectItems)
            {
                IAdmWebUIQuickSelectFilterItem admItem = null;
                if (admSettings != null)
                {
                    admItem = admSettings.GetSelectItem(pair.Key);
                }
                if (admItem == null)
                {
                    selectItems.Add(pair.Value);
                }
                else
                {
                    selectItems.Add(ConvertFromAdmItem(admItem));
                }
            }
            selectItems.Sort(comparer);

            target.QuickSelectFilterSettings = new AdmWebUIQuickSelectFilterSettings(selectItems.ToArray(), filterItems.ToArray());
        }

        protected override void ConvertToAdmConfiguration(AdmWebUITypeConfigurationParameters source, AdsiAdmWebUITypeConfiguration target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            var settings = source.QuickSelectFilterSettings;

            // With no settings, nothing is written and the target keeps any overrides it already
            // holds.
            if (settings == null)
            {
                return;
            }

            var target2 = GetAdmConfiguration2(target);
            // A target without the extended interface is an error whose message names the
            // service's DNS host.
            if (target2 == null)
            {
                throw new NotSupportedException(string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Resources.Strings.AdaxesServiceNotSupportFeatureTemplate,
                    Context.Service.DnsHostName));
            }

            var admSettings = target2.QuickSelectFilterSettings;

            // Each item either resets its stored override or sets a new one. Example: a Name item
            // that compares equal to its default (true, 20, false) is reset, otherwise it is
            // stored. Ids absent from the list keep their previous stored values.
            foreach (var item in settings.FilterItems)
            {
                var admItem = ConvertToAdmItem(item, defaultFilterItems);
                if (admItem == null)
                {
                    admSettings.ResetFilterItem(item.ItemId);
                }
                else
                {
                    admSettings.SetFilterItem(admItem);
                }
            }

            foreach (var item in settings.SelectItems)
            {
                var admItem = ConvertToAdmItem(item, defaultSelectItems);
                if (admItem == null)
                {
                    admSettings.ResetSelectItem(item.ItemId);
                }
                else
                {
                    admSettings.SetSelectItem(admItem);
                }
            }

            // The changed settings object is assigned back so target2 receives the updates through
            // its property setter.
            target2.QuickSelectFilterSettings = admSettings;
        }

        /// <summary>
        /// Copies id, Enabled, Priority and InMore into a web-side item, the reverse of the copy in
        /// ConvertToAdmItem.
        /// </summary>
        private static QuickSelectFilterItem ConvertFromAdmItem(IAdmWebUIQuickSelectFilterItem admItem)
        {
            return new QuickSelectFilterItem(admItem.ItemId, admItem.Enabled, admItem.Priority, admItem.InMore);
        }

        /// <summary>
        /// Returns null, meaning reset rather than store, when the id has no default or the item
        /// equals its default under QuickSelectFilterItem.Equals. Otherwise it copies the four
        /// values into a new service-side item.
        /// </summary>
        private static AdsiAdmWebUIQuickSelectFilterItem ConvertToAdmItem(QuickSelectFilterItem item, IDictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> defaultItems)
        {
            QuickSelectFilterItem defaultItem;
            if (!defaultItems.TryGetValue(item.ItemId, out defaultItem))
            {
                return null;
            }
            if (defaultItem.Equals(item))
            {
                return null;
            }
            return new AdmWebUIQuickSelectFilterItem(item.ItemId, item.Enabled, item.Priority, item.InMore);
        }

        /// <summary>
        /// Builds twelve enabled defaults with priorities 10 to 120 in steps of 10. The first five
        /// have InMore false and the last seven true, so the comparer keeps array order.
        /// Dictionary.Add throws on a repeated id.
        /// </summary>
        private static Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem> CreateDefaultItems()
        {
            var args = new []
                           {
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_CATEGORY, true, 10, false),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_NAME, true, 20, false),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_LOCATION, true, 30, false),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_REPORT, true, 40, false),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_OPERATIONS, true, 50, false),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPINFO, true, 60, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPGROUPS, true, 70, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPACCOUNT, true, 80, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPMEMBERS, true, 90, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPCONTACT, true, 100, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPAPPS, true, 110, true),
                               new QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM.ADM_WEBUI_QUICKSELECTFILTERITEM_PROPOTHER, true, 120, true)
                           };
            var result = new Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, QuickSelectFilterItem>();
            foreach (var item in args)
            {
                result.Add(item.ItemId, item);
            }
            return result;
        }
    }
}

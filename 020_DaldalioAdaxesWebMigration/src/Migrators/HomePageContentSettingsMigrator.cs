/*
 * Turns a legacy home page component into content items in the target home page settings.
 * MigrateCore adds items only when the legacy Active Directory panel exists. Domain content
 * becomes one managed domains item. Custom object content becomes one item for ungrouped objects
 * plus one item per group, and a business units item follows if that pane was visible. Each item
 * is created from target.ContentItems, set up inside SectionMark scopes and then added.
 * FillActiveDirectoryObjectItems copies object entries into an item's collection, and
 * SetDefaultsCore empties the collection.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    /// Home page content settings migrator class.
    /// </summary>
    internal class HomePageContentSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Settings whose ContentItems collection creates and receives every migrated item;
        /// assigned only in the constructor.
        /// </summary>
        private IAdmWebUIHomePageContentSettings target;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageContentSettingsMigrator"/> class.
        /// </summary>
        /// <param name="target">Target resource.</param>
        public HomePageContentSettingsMigrator(IAdmWebUIHomePageContentSettings target)
        {
            // Rejecting null here means the migration and default methods can use target without
            // checking it again.
            if (null == target)
            {
                // The parameter name passed matches the constructor argument, so the exception
                // points at the caller's argument.
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Implementation of migration.
        /// </summary>
        /// <param name="source">Source object.</param>
        protected override void MigrateCore(object source)
        {
            // A direct cast, so a source of any other type throws InvalidCastException before
            // anything is written to target.
            var typedSource = (HomeComponentElement)source;

            // Read once and reused as Enabled for every Active Directory item, so a hidden legacy
            // pane produces disabled items rather than no items.
            bool wasVisible = typedSource.ActiveDirectoryVisible;
            
            // Everything below sits inside this check, including the business units pane, so
            // without an Active Directory panel nothing is added even when BusinessUnitsVisible is
            // true.
            if (null != typedSource.ActiveDirectoryPanel)
            {
                // legacy home page's active directory pane
                using (new SectionMark("ActiveDirectoryPane"))
                {
                    // Domains content becomes a managed domains panel; the two
                    // content-type branches below are exclusive, so at most one of them runs.
                    if (ActiveDirectoryPanelContentType.ActiveDirectoryDomains == typedSource.ActiveDirectoryPanel.ContentType)
                    {
                        // Create only produces an item of the requested type; it does not appear
                        // in the collection until the Add after its properties are set.
                        var recentItems = (IAdmWebUIManagedDomainsHomePageContentItem)target.ContentItems.Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MANAGEDDOMAINS);

                        using (new SectionMark("Enabled"))
                        {
                            // assign visibility from the legacy home page's active directory pane
                            recentItems.Enabled = wasVisible;
                        }

                        // Uses the same fixed title as the custom object item below, so either
                        // content type shows under one heading.
                        using (new SectionMark("Title"))
                        {
                            // assign title
                            recentItems.Title = "Configuration.ActiveDirectory";
                        }

                        // Added only after Enabled and Title are assigned, so the collection never
                        // holds a half-configured item.
                        target.ContentItems.Add(recentItems);
                    }

                    // custom category containment instead of recently viewed items
                    if (
                        ActiveDirectoryPanelContentType.CustomDirectoryObjects ==
                        typedSource.ActiveDirectoryPanel.ContentType &&
                        null != typedSource.ActiveDirectoryPanel.CustomObjectContent)
                    {
                        // migrate the legacy's global group
                        if (typedSource.ActiveDirectoryPanel.CustomObjectContent.Items.Count > 0)
                        {
                            // Created only when ungrouped objects exist, so an empty top-level
                            // list adds no item. Example: 3 ungrouped objects and 2 groups give 3
                            // items, the ungrouped item first and then the groups in source order.
                            var content =
                                (IAdmWebUIActiveDirectoryHomePageContentItem)
                                    target.ContentItems.Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY);

                            using (new SectionMark("Enabled"))
                            {
                                // content visibility assignment from legacy's active directory pane's visibility state
                                content.Enabled = wasVisible;
                            }

                            using (new SectionMark("Title"))
                            {
                                // title assignment
                                content.Title = "Configuration.ActiveDirectory";
                            }

                            using (new SectionMark("PageSize"))
                            {
                                // pagination disabling
                                content.PageSize = -1;
                            }

                            // Every listed object becomes a base-scope entry in this item.
                            using (new SectionMark("Items"))
                            {
                                // items migration
                                this.FillActiveDirectoryObjectItems(
                                    typedSource.ActiveDirectoryPanel.CustomObjectContent.Items, 
                                    content.Items);
                            }

                            // Added before the group items, which keeps it first among the custom
                            // object items.
                            target.ContentItems.Add(content);
                        }

                        // migrate legacy category groups if any
                        using (new SectionMark("Groups"))
                        {
                            // Groups are handled whether or not ungrouped objects existed, and a
                            // group with no objects still yields an item with an empty list.
                            foreach (CustomDirectoryObjectGroupElement group in typedSource.ActiveDirectoryPanel.CustomObjectContent.Groups)
                            {
                                var content = (IAdmWebUIActiveDirectoryHomePageContentItem)target.ContentItems.Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY);

                                using (new SectionMark("Enabled"))
                                {
                                    // content visibility assignment from legacy's active directory pane's visibility state
                                    content.Enabled = wasVisible;
                                }

                                // Unlike the fixed titles elsewhere, each group keeps its own
                                // legacy title, converted from the old resource string format.
                                using (new SectionMark("Title"))
                                {
                                    // title assignment
                                    content.Title =
                                        ResourceStringElementConverter.ConvertToNewString(group.Title);
                                }

                                using (new SectionMark("Items"))
                                {
                                    // items migration
                                    this.FillActiveDirectoryObjectItems(
                                        group.Items,
                                        content.Items);
                                }

                                // Pagination is set after the items are filled, but every property
                                // is in place before Add.
                                using (new SectionMark("PageSize"))
                                {
                                    // pagination disabling
                                    content.PageSize = -1;
                                }
                                
                                // Each group item is appended right after it is configured, so the
                                // group order from the source is preserved.
                                target.ContentItems.Add(content);
                            }
                        }
                    }
                }

                // Checked only after all Active Directory items exist, so a business units item
                // always comes last.
                if (typedSource.BusinessUnitsVisible)
                {
                    // business units pane
                    using (new SectionMark("BusinessUnitsPane"))
                    {
                        // Enabled is then set to true unconditionally, since this item is created
                        // only when the legacy pane was visible.
                        var businessUnitsPane = (IAdmWebUIBusinessUnitsHomePageContentItem)target.ContentItems.Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS);

                        using (new SectionMark("Title"))
                        {
                            // title string assignment
                            businessUnitsPane.Title = "Configuration.BusinessUnits";
                        }

                        using (new SectionMark("Enabled"))
                        {
                            // visibility state assignment
                            businessUnitsPane.Enabled = true;
                        }

                        using (new SectionMark("PageSize"))
                        {
                            // pagination disabling
                            businessUnitsPane.PageSize = -1;
                        }

                        // Appended once at most per migration.
                        target.ContentItems.Add(businessUnitsPane);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the Active Directory object item collection.
        /// </summary>
        /// <param name="sourceItems">The source items.</param>
        /// <param name="targetItems">The target items.</param>
        protected void FillActiveDirectoryObjectItems(
            CustomDirectoryObjectElementCollection sourceItems,
            IAdmWebUIActiveDirectoryObjectItemsCollection targetItems)
        {
            // Each source object becomes exactly one target item, in source order; an empty source
            // collection leaves targetItems unchanged.
            foreach (CustomDirectoryObjectElement item in sourceItems)
            {
                // The section label embeds the raw DN, which may be null or empty here because it
                // is checked only inside.
                using (new SectionMark($"Item: {item.ObjectDN}"))
                {
                    // per item
                    var targetItem = targetItems.Create();
                    using (new SectionMark("ObjectReference"))
                    {
                        // assign object reference
                        if (!string.IsNullOrEmpty(item.ObjectDN))
                        {
                            // Set only for a non-empty DN; otherwise the item is still added, just
                            // without an object reference.
                            targetItem.ObjectReference =
                                (IAdmObjectReference)
                                AdmObjectReferenceHelper.ConvertToObjectReference(item.ObjectDN);
                        }
                    }
                    
                    // Every migrated object gets the same base scope, whatever the legacy entry
                    // held.
                    using (new SectionMark("Scope"))
                    {
                        // scope assignment - per item
                        targetItem.Scope = ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BASE;
                    }

                    // add item into the new's Active Directory home page pane items
                    targetItems.Add(targetItem);
                }
            }
        }

        /// <summary>
        /// Implementation of setting default values.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            // Clearing removes every existing content item, so migration starts from an empty
            // collection and the items it adds are the only ones present.
            target.ContentItems.Clear();
        }
    }
}

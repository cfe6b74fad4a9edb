/*
 * Builds the fixed web-interface settings for two directory object types, "domainDns" and
 * "printQueue", as new configuration objects. Each of the two private static methods returns one
 * ObjectTypeConfigurationDto with four slots filled: an object view, a create form, a modify form
 * and a rename form. Every slot holds only a Default settings object with navigation links turned
 * off. The view and the modify form list properties by name in sections, while the create and
 * rename forms get empty section lists. The methods share no state and need no call order.
 */
using WebInterfaceConfiguration = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Backend
{
  internal abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
  {
    /// <summary>
    /// Each call builds a new object graph, including new section and item lists, so a caller that
    /// changes one returned configuration leaves the result of any other call untouched.
    /// </summary>
    private static WebInterfaceConfiguration.Common.ObjectTypeConfigurationDto CreateFormsAndViewsForDomainDns()
    {
      // All four slots are set explicitly. The create and rename forms get an empty Sections list
      // rather than null, so code that walks the sections finds nothing to show instead of a
      // missing value.
      return new WebInterfaceConfiguration.Common.ObjectTypeConfigurationDto()
      {
        ObjectType = "domainDns",

        ObjectView = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections =
            [
              new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionDto()
              {
                // This view has one section, marked editable, that lists five properties in the
                // order they are shown. The modify form below repeats only description and
                // adm-ManagedByList, so the three wkfield entries appear in the view but not on
                // the edit form.
                Title = "Configuration.GeneralSectionTitle",
                Editable = true,
                Items =
                [
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    // Each item carries only a Name with no other per-item settings. Its position
                    // in the list is its display position, so reordering these entries reorders
                    // the view.
                    Name = "description"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "wkfield-forestName"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "wkfield-domainFunctionalLevel"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "wkfield-forestFunctionalLevel"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "adm-ManagedByList"
                    }
                ]
              }
            ]
          }
        },
                CreateForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections = []
          }
        },
        ModifyForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections =
            [
              new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionDto()
              {
                // The modify form's section reuses the view's title string and holds a subset of
                // the view's items. A property that should become editable has to be added here as
                // well as in the view.
                Title = "Configuration.GeneralSectionTitle",
                Editable = true,
                Items =
                [
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    // The two items keep the same relative order as in the view (description
                    // before adm-ManagedByList), so the edit form and the view list them alike.
                    Name = "description"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "adm-ManagedByList"
                    }
                ]
              }
            ]
          }
        },
        RenameForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections = []
          }
        }
      };
    }
    /// <summary>
    /// Follows the same four-slot shape as the domain method. The difference is that the printer's
    /// view is split into an editable general section and a read-only second section.
    /// </summary>
    private static WebInterfaceConfiguration.Common.ObjectTypeConfigurationDto CreateFormsAndViewsForPrinter()
    {
      // Here ObjectType is "printQueue", and everything else in this object graph applies only to
      // that type.
      return new WebInterfaceConfiguration.Common.ObjectTypeConfigurationDto()
      {
        ObjectType = "printQueue",

        ObjectView = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections =
            [
              new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionDto()
              {
                // The general section is editable and lists location, description and
                // adm-ManagedByList. These three match, in the same order, the single section of
                // the modify form further down.
                Title = "Configuration.GeneralSectionTitle",
                Editable = true,
                Items =
                [
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "location"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "description"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "adm-ManagedByList"
                    }
                ]
              },
              new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionDto()
              {
                Title = "Configuration.OtherSectionTitle",
                Editable = false,
                Items =
                [
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    // These five items sit in the section with Editable set to false and are
                    // missing from the modify form, so uNCName, driverName, serverName,
                    // printerName and whenCreated can be viewed but not changed through these
                    // forms.
                    Name = "uNCName"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "driverName"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "serverName"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "printerName"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "whenCreated"
                    }
                ]
              }
            ]
          }
        },
                CreateForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections = []
          }
        },
        ModifyForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections =
            [
              new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionDto()
              {
                // This section mirrors the view's general section item for item. Keep the two
                // lists in step when either is changed, or the edit form will drift from what the
                // view marks as editable.
                Title = "Configuration.GeneralSectionTitle",
                Editable = true,
                Items =
                [
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    // Location stays first here, as in the view, so fields appear in the same
                    // order when switching from viewing to editing.
                    Name = "location"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "description"
                    },
                  new WebInterfaceConfiguration.FormsAndViews.DirectoryPropertiesSectionItemDto()
                    {
                    Name = "adm-ManagedByList"
                    }
                ]
              }
            ]
          }
        },
        RenameForm = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewDto()
        {
          Default = new WebInterfaceConfiguration.FormsAndViews.DirectoryObjectViewSettingsDto()
          {
            NavigationLinksEnabled = false,
            Sections = []
          }
        }
      };
    }
  }
}

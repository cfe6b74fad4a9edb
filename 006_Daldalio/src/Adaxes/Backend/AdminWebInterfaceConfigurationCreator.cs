/*
 * Builds the default settings for the built-in administrative web interface configuration by
 * overriding the hooks of BuiltinWebInterfaceConfigurationCreator. Some overrides build a new DTO
 * from scratch: actions, home page content and charts, navigation, and search type lists. Others
 * take the DTO the base class produces and change only a few members: browsing filter, Exchange
 * email addresses, the Microsoft 365 section and operations. The class keeps no instance state, so
 * the base class decides when each hook runs. The static service account helpers choose which
 * fields to include by comparing the object class name case-insensitively against three fixed
 * class names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Contracts.Attributes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
  /// <summary>
  /// Предоставляет конфигурацию по умолчанию для административного www-интерфейса.
  /// </summary>
  [PolicyProvider("Administrative wwwinterface defaults", Index = 151)]
  internal class AdminWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
  {
    /// <summary>
    /// Short name of this built-in configuration, returned to the base class in place of its
    /// abstract member.
    /// </summary>
    protected override string Name => "Admin";

    /// <summary>
    /// Two separate constants identify the configuration and the built-in object. Keep them apart,
    /// because the base class reads them through different members.
    /// </summary>
    protected override Guid BuiltinConfigId => WebInterfaceConstants.AdminConfigurationId;

    protected override Guid BuiltInObjectId => WebInterfaceConstants.AdminBuiltInConfigurationId;

    /// <summary>
    /// The description is a "Configuration."-prefixed literal, the same form used for every title
    /// and display name in this class, not free display text.
    /// </summary>
    protected override string Description => "Configuration.DescriptionBuiltinAdmin";


    //---------------------- Override


    protected override ActionsSettingsDto CreateActions()
    {
      // The top-level action list is left empty. Every default action sits in one of two groups,
      // user management first and object creation second.
      return new ActionsSettingsDto
      {
        Actions = Array.Empty<ActionDtoBase>(),
        Groups = new[]
        {
          CreateUserManagementGroup(),
          CreateObjectCreationGroup(),
        },
        ApprovalsSettings = new MyApprovalsRequestsSettingsDto(),
      };
    }

    /// <summary>
    /// Lists the home page panes in this order: managed domains, business units, recently created
    /// objects, recently deleted objects and the caller's managed objects.
    /// </summary>
    protected override HomePageContentSettingsDto CreateHomePageContent()
    {
      return new HomePageContentSettingsDto
      {
        Items = new HomePageContentItemDtoBase[]
        {
          new ManagedDomainsHomePageContentItemDto
          {
            // Each of the five items is enabled and gets a fresh, empty ColumnsCustomizationDto
            // rather than a shared instance.
            Enabled = true,
            Title = "Configuration.ActiveDirectory",
            ColumnsCustomization = new ColumnsCustomizationDto(),
          },

          new BusinessUnitsHomePageContentItemDto
          {
            Enabled = true,
            Title = "Configuration.BusinessUnits",
            ColumnsCustomization = new ColumnsCustomizationDto(),
          },

          new ReportHomePageContentItemDto
          {
            Enabled = true,
            Title = "Configuration.RecentlyCreatedReportTitle",
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedObjects,
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidRecentlyCreatedObjects,
              false,
              CreateReportScopeEverywhere("c9d4f7a2-3e6b-4a91-8f5c-2b7e9d1a6c83"),
              null),
            ColumnsCustomization = new ColumnsCustomizationDto(),
          },

          new ReportHomePageContentItemDto
          {
            Enabled = true,
            Title = "Configuration.RecentlyDeletedReportTitle",
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedObjects,
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidRecentlyDeletedObjects,
              false,
              CreateReportScopeEverywhere("7a2c9e4f-1d83-4b6a-9f2e-5c8d1b3a7e90"),
              null),
            ColumnsCustomization = new ColumnsCustomizationDto(),
          },

          new MyManagedObjectsHomePageContentItemDto
          {
            Enabled = true,
            Title = "Configuration.MyManagedObjectsPaneTitle", // Область "Объекты, которыми я управляю"
            ColumnsCustomization = new ColumnsCustomizationDto(),
          },
        },
      };
    }

    /// <summary>
    /// Charts are switched on as a whole, and each of the 14 charts below is also enabled on its
    /// own.
    /// </summary>
    protected override HomePageChartsSettingsDto CreateHomePageCharts()
    {
      return new HomePageChartsSettingsDto
      {
        Enabled = true,
        Charts = new HomePageChartItemDto[]
        {
          new HomePageChartItemDto
          {
            // Every chart passes true as the second argument of CreateReportArguments, while the
            // home page report items pass false. Each chart passes its own literal to
            // CreateReportScopeEverywhere. Seven charts set ForceUseTotalCountChart to true
            // (inactive users, no password complexity, reversible passwords, guest accounts,
            // inactive computers, computers trusted for delegation, empty OUs), and the other
            // seven leave it false.
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidUsers,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.UsersChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidUsers,
              true,
              CreateReportScopeEverywhere("b4a9c2e1-7f3d-4a6b-8c1e-2d9f5a7b3c80"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidGroups,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.GroupsChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidGroups,
              true,
              CreateReportScopeEverywhere("3e7d1a9b-6c4f-4b82-9a5e-1c2d8f7b4a63"),
              new[] { new Tuple<string, object>("param-ShowSystemGroups", 0) }),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidAllComputers,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.ComputersChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidAllComputers,
              true,
              CreateReportScopeEverywhere("9c2f7e4a-1b6d-4d83-8f2a-5e7c1a3b9d40"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidInactiveUsersAllowedToLogIn,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.InactiveUsersAllowedToLogInChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidInactiveUsersAllowedToLogIn,
              true,
              CreateReportScopeEverywhere("5a8d3c1e-9f2b-4e6a-8c7d-3b1f9a2e6c54"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.PasswordExpirationChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidPasswordExpiration,
              true,
              CreateReportScopeEverywhere("1f3a9e7c-4b2d-4c85-9a6e-8d1b3f7c2a90"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.NoPasswordComplexityChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidNoPasswordComplexity,
              true,
              CreateReportScopeEverywhere("8e4b2d1a-7c9f-4a63-8d5e-2a7c1f3b9e48"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.ReversiblePasswordsChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidReversiblePasswords,
              true,
              CreateReportScopeEverywhere("2d7f1a8c-5e3b-4b90-9c6a-4e1f8d3a7b25"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.EnabledGuestAccountsChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidGuestAccounts,
              true,
              CreateReportScopeEverywhere("6c1a3f9e-8b2d-4e74-9a5c-7d2f1b8a3e60"),
              new[] { new Tuple<string, object>("param-EnabledOnly", 1) }),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.LogonHoursChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidLogonHours,
              true,
              CreateReportScopeEverywhere("4f9b2e7a-1c6d-4a83-8e5f-9a3b1d7c2e48"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.LastLogonChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidLastLogon,
              true,
              CreateReportScopeEverywhere("7d3a1c8f-9e2b-4b65-8a4f-6c1e9d2b7a30"),
              new[] { new Tuple<string, object>("param-Highlight", 0) }),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.InactiveComputersChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidInactiveComputers,
              true,
              CreateReportScopeEverywhere("0f3a6c9d-8b21-4e7a-9c5f-1d2e8a7b3c44"),
              new[] { new Tuple<string, object>("param-Highlight", 0) }),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.ComputersTrustedForDelegationChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidComputersTrustedForDelegation,
              true,
              CreateReportScopeEverywhere("a7d2c1e9-5f84-4b6a-8e3c-9f1a2d7b6c55"),
              null),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
            Enabled = true,
            ForceUseTotalCountChart = false,
            Title = "Configuration.EmptyGroupsChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidEmptyGroups,
              true,
              CreateReportScopeEverywhere("3b9e1a7d-6c24-4f8a-9d5b-2e7c1a3f8d66"),
              new[] { new Tuple<string, object>("param-ShowSystemGroups", 0) }),
          },

          new HomePageChartItemDto()
          {
            ReportId = WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs,
            Enabled = true,
            ForceUseTotalCountChart = true,
            Title = "Configuration.EmptyOUsChartTitle",
            ReportArguments = CreateReportArguments(
              WellKnownBuiltinConfigObjects.ReportGuidEmptyOUs,
              true,
              CreateReportScopeEverywhere("8c1f4a2e-9d73-4b65-8a2f-5e1c7d9a3b77"),
              null),
          },
        },
      };
    }

    /// <summary>
    /// Starts from the base class's browsing filter and extends its object type list. The same
    /// settings instance goes through both steps and is then returned.
    /// </summary>
    protected override BrowsingFilterSettingsDto CreateBrowsingFilter()
    {
      var settings = base.CreateBrowsingFilter();

      // The mailbox step runs first, so the service account entries end up after whatever that
      // step leaves in ObjectTypes.
      AddMailboxObjectTypesForBrowsing(settings);
      AddServiceAccountTypesForBrowsing(settings);

      return settings;
    }

    /// <summary>
    /// Replaces settings.ObjectTypes with a new array that holds the existing entries followed by
    /// one entry per service account class. ObjectTypes must be non-null here, because the List
    /// constructor throws ArgumentNullException on null. Entries already present are not looked
    /// for, so calling this twice appends the classes twice.
    /// </summary>
    private static void AddServiceAccountTypesForBrowsing(BrowsingFilterSettingsDto settings)
    {
      // The array is copied into a list because arrays cannot grow. The result is written back as
      // a new array at the end.
      var list = new List<BrowsingObjectTypeSettingsDto>(settings.ObjectTypes);

      foreach (string objectClass in ObjectClassNames.ServiceAccountTypes)
      {
        // Service accounts are added as leaf objects (IsContainer false) with IconIndex -1, the
        // same value every action in this class uses for IconIndex.
        list.Add(new BrowsingObjectTypeSettingsDto
        {
          ObjectType = objectClass,
          IsContainer = false,
          IconIndex = -1,
        });
      }

      settings.ObjectTypes = list.ToArray();
    }

    /// <summary>
    /// Turns on every path and browsing flag this DTO exposes, including browsing from the main
    /// menu's directory and business units nodes, from object selection and from search.
    /// </summary>
    protected override NavigationSettingsDto CreateNavigation()
    {
      return new NavigationSettingsDto
      {
        PathInObjectSelection = true,
        PathsEnabled = true,
        PathsInMouseoverPopups = true,
        PathsInObjectViews = true,
        BrowsingEnabled = true,
        BrowsingInMainMenu = true,
        BrowsingInMainMenuDirectoryNode = true,
        BrowsingInMainMenuBusinessUnitsNode = true,
        BrowsingInObjectSelection = true,
        BrowsingInSearch = true,
      };
    }

    /// <summary>
    /// Appends three Exchange recipient type attributes after the base list. Concat keeps the base
    /// order and does not remove duplicates, so a name the base already returns would appear twice.
    /// </summary>
    protected override string[] GetAvailableBrowsingColumnAttributes()
    {
      return base.GetAvailableBrowsingColumnAttributes().Concat(new[]
      {
        "msExchRemoteRecipientType",
        "msExchRecipientDisplayType",
        "msExchRecipientTypeDetails"
      }).ToArray();
    }

    /// <summary>
    /// Hands off to the internal static builder, so other code in the assembly can build the same
    /// service account configuration without an instance of this class.
    /// </summary>
    protected override ObjectTypeConfigurationDto CreateFormsAndViewsForServiceAccount(string objectType)
    {
      return CreateObjectTypeConfigForServiceAccount(objectType);
    }

    /// <summary>
    /// Builds the view, create, modify and rename layouts for one service account class. The first
    /// three depend on objectType, and the rename layout is the same for every class.
    /// </summary>
    internal static ObjectTypeConfigurationDto CreateObjectTypeConfigForServiceAccount(string objectType)
    {
      return new ObjectTypeConfigurationDto
      {
        ObjectType = objectType,
        ObjectView = CreateFormsAndViewsForServiceAccountView(objectType),
        CreateForm = CreateFormsAndViewsForServiceAccountCreate(objectType),
        ModifyForm = CreateFormsAndViewsForServiceAccountUpdate(objectType),
        RenameForm = CreateFormsAndViewsForServiceAccountRename(),
      };
    }

    /// <summary>
    /// Builds the read-only view of a service account with four sections: General, Account, Member
    /// Of and Other. The three flags compare against distinct class names, so at most one is true.
    /// Worked example: for "msDS-GroupManagedServiceAccount", General holds sAMAccountName,
    /// description, dnsHostName and the managed-by list, and Account holds servicePrincipalName,
    /// password interval, allowed principals and accountExpires. For
    /// "msDS-DelegatedManagedServiceAccount", Account grows to six items. For an unmatched name,
    /// General has three items and Account has two.
    /// </summary>
    private static DirectoryObjectViewDto CreateFormsAndViewsForServiceAccountView(string objectType)
    {
      var sections = new List<DirectoryObjectViewSectionDtoBase>();
      // OrdinalIgnoreCase makes "MSDS-MANAGEDSERVICEACCOUNT" match as well. Any other spelling
      // leaves all three flags false and yields only the common fields.
      bool isManaged = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-ManagedServiceAccount");
      bool isGroupManaged = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-GroupManagedServiceAccount");
      bool isDelegated = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-DelegatedManagedServiceAccount");

      var generalProperties = new List<DirectoryPropertiesSectionItemDto>
      {
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.SamAccountName },
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.Description },
      };

      // dnsHostName is shown only for group-managed and delegated accounts, not for the standalone
      // managed class.
      if (isGroupManaged || isDelegated)
      {
        generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = "dnsHostName" });
      }

      // Only the standalone managed class lists the back-link of hosts that use the account.
      if (isManaged)
      {
        generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.MsDsHostServiceAccountBL });
      }

      // The managed-by list is added last, so it always closes the General section whatever the
      // type adds above it.
      generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmManagedByList });

      // Every property section in the view form is marked Editable, unlike the create and modify
      // forms, which leave Editable unset.
      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.GeneralSectionTitle",
        Editable = true,
        Items = generalProperties.ToArray(),
      });

      // servicePrincipalName heads the Account section for every class, and accountExpires always
      // closes it.
      var accountProperties = new List<DirectoryPropertiesSectionItemDto>
      {
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.ServicePrincipalName },
      };

      if (isGroupManaged || isDelegated)
      {
        // The password interval and the principals allowed to read the managed password appear for
        // group-managed and delegated accounts only.
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.MsDsManagedPasswordInterval });
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmPrincipalsAllowedToRetrieveManagedPassword });
      }

      // State and preceded-by link fields are added only in the view form. The create and modify
      // forms never show them.
      if (isDelegated)
      {
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.MsDsDelegatedMSAState });
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.MsDsManagedAccountPrecededByLink });
      }

      accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AccountExpires });

      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.AccountSectionTitle",
        Editable = true,
        Items = accountProperties.ToArray(),
      });

      // Group membership can be both added and removed from the view. Indirect membership is
      // visible with preview-and-select, and multiple groups can be picked at once.
      sections.Add(new MemberOfSectionDto
      {
        Title = "Configuration.MemberOfSectionTitle",
        ManageMemberOfSettings = new ManageMemberOfSettingsDto
        {
          AddGroupEnabled = true,
          RemoveGroupEnabled = true,
          IndirectMembershipOptions = new CheckboxDisplayOptionsDto { Visible = true, PreviewAndSelect = true },
          Criteria = new CriteriaItemSettingsDto(),
          ColumnsSettings = new ColumnsCustomizationDto(),
          AddGroupColumnsSettings = new ColumnsCustomizationDto(),
          MultipleSelectionEnabled = true,
        },
      });

      // Other lists seeAlso, creation time and the protected-from-deletion flag. These are the
      // same three fields for every class.
      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.OtherSectionTitle",
        Editable = true,
        Items = new[]
        {
          new DirectoryPropertiesSectionItemDto { Name = AttributeNames.SeeAlso },
          new DirectoryPropertiesSectionItemDto { Name = AttributeNames.WhenCreated },
          new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmProtectedFromDeletion },
        },
      });

      // Only the Default view settings are filled in. Sections keep the order in which they were
      // added to the list.
      return new DirectoryObjectViewDto
      {
        Default = new DirectoryObjectViewSettingsDto
        {
          Sections = sections.ToArray(),
        },
      };
    }

    /// <summary>
    /// Builds the creation form. Unlike the view, General starts with the common name and ends with
    /// the protected-from-deletion flag, and owners get their own section. The standalone managed
    /// class gets no fields of its own here, so it receives the same fields as an unmatched name.
    /// </summary>
    private static DirectoryObjectViewDto CreateFormsAndViewsForServiceAccountCreate(string objectType)
    {
      var sections = new List<DirectoryObjectViewSectionDtoBase>();
      bool isGroupManaged = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-GroupManagedServiceAccount");
      bool isDelegated = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-DelegatedManagedServiceAccount");

      var generalProperties = new List<DirectoryPropertiesSectionItemDto>
      {
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.CN },
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.SamAccountName },
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.Description },
      };

      // Same rule as in the view: dnsHostName is offered only for group-managed and delegated
      // classes. For "msDS-GroupManagedServiceAccount", General holds cn, sAMAccountName,
      // description, dnsHostName and protected-from-deletion.
      if (isGroupManaged || isDelegated)
      {
        generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = "dnsHostName" });
      }

      generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmProtectedFromDeletion });

      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.GeneralSectionTitle",
        Items = generalProperties.ToArray(),
      });

      // Owners are set through the managed-by list in a section of their own, not in General as in
      // the view and modify forms.
      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.OwnersSectionTitle",
        Items = new[]
        {
          new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmManagedByList },
        },
      });

      var accountProperties = new List<DirectoryPropertiesSectionItemDto>
      {
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.ServicePrincipalName },
      };

      // Both managed password fields are offered at creation for group-managed and delegated
      // accounts. The delegated class gets nothing beyond the group-managed fields here.
      if (isGroupManaged || isDelegated)
      {
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.MsDsManagedPasswordInterval });
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmPrincipalsAllowedToRetrieveManagedPassword });
      }

      accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AccountExpires });

      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.AccountSectionTitle",
        Items = accountProperties.ToArray(),
      });

      // Other and Additional Properties start collapsed (HiddenByDefault), so the form first shows
      // only General, Owners and Account.
      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.OtherSectionTitle",
        HiddenByDefault = true,
        Items = new[]
        {
          new DirectoryPropertiesSectionItemDto { Name = AttributeNames.SeeAlso },
        },
      });

      // Description is set to null explicitly rather than left to the DTO default.
      sections.Add(new AdditionalPropertiesSectionDto
      {
        Title = "Configuration.AdditionalPropertiesSectionTitle",
        Description = null,
        HiddenByDefault = true,
      });

      return new DirectoryObjectViewDto
      {
        Default = new DirectoryObjectViewSettingsDto
        {
          Sections = sections.ToArray(),
        },
      };
    }

    /// <summary>
    /// Builds the modify form. It leaves out cn and sAMAccountName, which the rename form handles,
    /// and it leaves out the password interval, which the view and create forms include.
    /// </summary>
    private static DirectoryObjectViewDto CreateFormsAndViewsForServiceAccountUpdate(string objectType)
    {
      var sections = new List<DirectoryObjectViewSectionDtoBase>();
      bool isGroupManaged = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-GroupManagedServiceAccount");
      bool isDelegated = StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-DelegatedManagedServiceAccount");

      // Description comes first. dnsHostName follows for group-managed and delegated accounts, and
      // the managed-by list ends General. That gives two or three items.
      var generalProperties = new List<DirectoryPropertiesSectionItemDto>();
      generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.Description });

      if (isGroupManaged || isDelegated)
      {
        generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = "dnsHostName" });
      }

      generalProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmManagedByList });

      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.GeneralSectionTitle",
        Items = generalProperties.ToArray(),
      });

      var accountProperties = new List<DirectoryPropertiesSectionItemDto>
      {
        new DirectoryPropertiesSectionItemDto { Name = AttributeNames.ServicePrincipalName },
      };

      // Only the allowed-principals field is editable here for group-managed and delegated
      // accounts. Account then holds servicePrincipalName, that field and accountExpires.
      if (isGroupManaged || isDelegated)
      {
        accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmPrincipalsAllowedToRetrieveManagedPassword });
      }

      accountProperties.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AccountExpires });

      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.AccountSectionTitle",
        Items = accountProperties.ToArray(),
      });

      // In the modify form, protected-from-deletion sits under Other with seeAlso. The create form
      // puts it in General instead.
      var otherSectionItems = new List<DirectoryPropertiesSectionItemDto>();
      otherSectionItems.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.SeeAlso });
      otherSectionItems.Add(new DirectoryPropertiesSectionItemDto { Name = AttributeNames.AdmProtectedFromDeletion });

      // None of the modify form's sections is hidden by default or marked Editable.
      sections.Add(new DirectoryPropertiesSectionDto
      {
        Title = "Configuration.OtherSectionTitle",
        Items = otherSectionItems.ToArray(),
      });

      return new DirectoryObjectViewDto
      {
        Default = new DirectoryObjectViewSettingsDto
        {
          Sections = sections.ToArray(),
        },
      };
    }

    /// <summary>
    /// Builds the rename form, which takes no argument because it does not vary by class. The new
    /// common name is entered in the first section, and sAMAccountName is offered alongside it as a
    /// related property.
    /// </summary>
    private static DirectoryObjectViewDto CreateFormsAndViewsForServiceAccountRename()
    {
      return new DirectoryObjectViewDto
      {
        Default = new DirectoryObjectViewSettingsDto
        {
          Sections = new[]
          {
            new DirectoryPropertiesSectionDto
            {
              Title = "Configuration.RenameSectionTitle",
              Items = new[]
              {
                new DirectoryPropertiesSectionItemDto
                {
                  Name = AttributeNames.CN,
                },
              },
            },

            new DirectoryPropertiesSectionDto
            {
              Title = "Configuration.RelatedPropertiesSectionTitle",
              Items = new[]
              {
                new DirectoryPropertiesSectionItemDto
                {
                  Name = AttributeNames.SamAccountName,
                },
              },
            },
          },
        },
      };
    }

    /// <summary>
    /// Starts from the base class's settings and replaces only AddressTypes. The address flags are
    /// combined with bitwise OR.
    /// </summary>
    protected override ExchangeEmailAddressesSettingsDto CreateExchangeEmailAddresses(ExchangePropertiesRecipientType type)
    {
      var dto = base.CreateExchangeEmailAddresses(type);

      // all recipient types support these four types of email addresses
      ExchangeEmailAddressTypes addressTypes =
         ExchangeEmailAddressTypes.Smtp |
         ExchangeEmailAddressTypes.X500 |
         ExchangeEmailAddressTypes.X400 |
         ExchangeEmailAddressTypes.Eum;

      // Despite the fact that Microsoft allows setup Federated-type of email address 
      // for public folder, I think there is no any, that apply this type. All user,
      // that need to enumerate any public folder stores folder LegDN (x-500 address).
      // So, the Federated-type of email address is not offered in exchange for public folder settings 
      switch (type)
      {
        // The three user-like recipient types share one case label set, so each of them also gets
        // Federated. Example: UserMailbox yields Smtp | X500 | X400 | Eum | Federated, while any
        // type not listed keeps just the four base flags.
        case ExchangePropertiesRecipientType.UserMailbox:
        case ExchangePropertiesRecipientType.LinkedMailbox:
        case ExchangePropertiesRecipientType.MailEnabledUser:
          addressTypes |= ExchangeEmailAddressTypes.Federated;
          break;
      }

      // A new settings object replaces whatever AddressTypes the base DTO held. UseSpecificTypes
      // is false, and SpecificTypes carries the computed flags.
      dto.AddressTypes = new ExchangeEmailAddressTypesSettingsDto
      {
        UseSpecificTypes = false,
        SpecificTypes = addressTypes
      };

      return dto;
    }

    /// <summary>
    /// An operation counts as enabled unless its type is one of the four listed. Every other
    /// OperationType, including any added later, is enabled by default.
    /// </summary>
    protected override bool IsOperationEnabled(OperationDtoBase operation)
    {
      return
        operation.Type != OperationType.WebAP &&
        operation.Type != OperationType.Throttle &&
        operation.Type != OperationType.ApprovalScenario &&
        operation.Type != OperationType.AddOperationsFromBackup;
    }

    /// <summary>
    /// Changes the base class's Microsoft 365 section in place. It relies on the base DTO providing
    /// non-null Parameters and Parameters.Licenses, since these three assignments would otherwise
    /// throw NullReferenceException.
    /// </summary>
    protected override M365PropertiesSectionDto CreateMicrosoft365PropertiesSection()
    {
      var dto = base.CreateMicrosoft365PropertiesSection();

      // Turns on the last directory sync time, changes to individual license services, and the
      // license count display.
      dto.Parameters.LastDirSyncTimeEnabled = true;
      dto.Parameters.Licenses.ServicesModificationAllowed = true;
      dto.Parameters.Licenses.DisplayLicenseCount = true;

      return dto;
    }

    /// <summary>
    /// Builds the membership type section from scratch rather than starting from the base. The
    /// result is the same whether or not it is requested for a create form.
    /// </summary>
    protected override MembershipTypeSectionDto CreateMembershipTypeSection(bool isCreateForm)
    {
      var membershipType = new MembershipTypeSectionDto();

      membershipType.Title = "Configuration.MembershipTypeSectionTitle";
      membershipType.Description = null;
      membershipType.HiddenByDefault = false;
      membershipType.Editable = true;
      // New groups default to assigned membership, and the membership type control is visible and
      // editable.
      membershipType.MembershipTypeSettings = new MembershipTypeSettingsDto
      {
        DefaultValue = ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_ASSIGNED,
        Visible = true,
        ReadOnly = false
      };

      // The default update schedule is a weekly recurrence pattern with Interval 2, converted to
      // its DTO form. null is passed as the second ToDto argument.
      membershipType.UpdateScheduleSettings = new UpdateScheduleSettingsDto
      {
        Visible = true,
        ReadOnly = false,
        DefaultValue = AdmRecurrencePattern.ToDto(new AdmRecurrencePattern
        {
          RecurrenceType = ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY,
          Interval = 2
        }, null)
      };

      return membershipType;
    }

    /// <summary>
    /// Changes only CustomCommands on the base class's operations DTO, so custom commands start
    /// enabled by default. Everything else comes from the base.
    /// </summary>
    protected override OperationsSettingsDto CreateOperations()
    {
      var dto = base.CreateOperations();

      dto.CustomCommands.DefaultEnabledState = true;

      return dto;
    }

    /// <summary>
    /// Lists the same seven search types in the same order as quick search. Here the second
    /// argument is false for computers, service accounts and OUs, and linked mailboxes get false
    /// for both arguments.
    /// </summary>
    protected override SearchObjectTypeDto[] CreateAdvancedSearchSettings()
    {
      return new[]
      {
        CreatePeopleSearchType(true, true),
        CreateGroupSearchType(true, true),
        CreateComputerSearchType(true, false),
        CreateServiceAccountsSearchType(true, false),
        CreateOUSearchType(true, false),
        CreateResourcesSearchType(true, true),
        CreateLinkedMailboxesSearchType(false, false),
      };
    }

    /// <summary>
    /// Quick search passes true for both arguments of every type except linked mailboxes, which get
    /// false for both, as in advanced search.
    /// </summary>
    protected override SearchObjectTypeDto[] CreateQuickSearchSettings()
    {
      return new[]
      {
        CreatePeopleSearchType(true, true),
        CreateGroupSearchType(true, true),
        CreateComputerSearchType(true, true),
        CreateServiceAccountsSearchType(true, true),
        CreateOUSearchType(true, true),
        CreateResourcesSearchType(true, true),
        CreateLinkedMailboxesSearchType(false, false),
      };
    }

    /// <summary>
    /// Reports are always enabled in this configuration, whatever the base class would return.
    /// </summary>
    protected override bool IsReportsEnabled()
    {
      return true;
    }

    /// <summary>
    /// Sets five component flags on the instance the caller passes in, without returning anything.
    /// Flags not assigned here keep the values they had on entry.
    /// </summary>
    protected override void InitComponents(ComponentsSettingsDto components)
    {
      components.FavoritesEnabled = true;
      components.BasketEnabled = true;
      components.ServiceNotificationsEnabled = true;
      components.MyMenuWebUIEnabled = true;
      components.MyMenuAllRequestsEnabled = true;
    }

    //---------------------- Support methods



    private static ActionGroupDto CreateUserManagementGroup()
    {
      // This selection object is assigned only to the reset password action. It limits targets to
      // enabled user objects with an empty Default criteria. The other actions build their own
      // selection objects, so changing this one affects reset password alone.
      var targetAllUsers = new TargetObjectSelectionDto
      {
        MultipleSelectionEnabled = true,
        CriteriaSettings = new CriteriaSettingsDto
        {
          Mode = CriteriaSettingsMode.Specific,
          Default = new CriteriaItemSettingsDto(),
          Specific = new ObjectTypesCriteriaSettingsDto
          {
            ObjectTypes = new[]
            {
              new ObjectTypeCriteriaSettingsDto
              {
                // Unlike the later actions, this object type entry also sets Enabled and an empty
                // Criteria. The entries in the group and enable/disable actions set only Type.
                Type = ObjectClassNames.User,
                Enabled = true,
                Criteria = new CriteriaItemSettingsDto(),
              },
            },
          },
        },
        ColumnsSettings = new ColumnsCustomizationDto(),
      };

      // The group holds seven actions in this order: reset password, unlock, modify user, add to
      // group, remove from group, enable and disable. Each has a fixed Id literal, so rebuilding
      // the defaults gives the same Ids every time.
      return new ActionGroupDto
      {
        DisplayName = "Configuration.UserManagementActionGroupTitle",
        Enabled = true,
        Actions = new ActionDtoBase[]
        {
          new ResetPasswordActionDto
          {
            // Reset password carries preset parameters from CreateResetPasswordOperationSettings
            // and an empty custom message text.
            Id = "ae2b31b8-210f-4f93-af39-23683ffe43fc",
            DisplayName = "Configuration.ResetPasswordActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectSelection = targetAllUsers,
            ParametersCustomization = new ResetPasswordSettingsCustomizationDto
            {
              CustomizedValue = CreateResetPasswordOperationSettings(),
            },
            CustomMessageCustomization = new CustomMessageCustomizationDto
            {
              CustomizedValue = new ConfigurableTextDto(),
            },
          },

          new UnlockAccountActionDto
          {
            Id = "a3da046b-5e5a-4d64-9f4d-a48fe1348ce3",
            DisplayName = "Configuration.UnlockAccountActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectSelection = new TargetObjectSelectionDto
            {
              MultipleSelectionEnabled = true,
              CriteriaSettings = new CriteriaSettingsDto(),
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
          },

          new ModifyObjectActionDto
          {
            Id = "366c3fb2-f754-450c-a27a-f8c8f4118c49",
            DisplayName = "Configuration.UpdateUser",
            Enabled = true,
            IconIndex = -1,
            ObjectType = ObjectClassNames.User,
            ObjectSelection = new TargetObjectSelectionDto
            {
              Type = TargetObjectSelectionType.Specific,
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
            FormCustomization = new FormCustomizationDto
            {
              PredefinedFields = Array.Empty<PredefinedFieldDto>(),
            },
          },

          new AddGroupMemberActionDto
          {
            Id = "84c4a750-3511-4ba7-b5b1-51884d400b16",
            DisplayName = "Configuration.AddToGroupActionTitle",
            Enabled = true,
            IconIndex = -1,
            GroupSelection = new TargetGroupSelectionDto
            {
              Type = TargetGroupSelectionType.Specific,
              Criteria = new CriteriaItemSettingsDto(),
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
            ObjectSelection = new TargetObjectSelectionDto
            {
              MultipleSelectionEnabled = true,
              CriteriaSettings = new CriteriaSettingsDto
              {
                Mode = CriteriaSettingsMode.Specific,
                Specific = new ObjectTypesCriteriaSettingsDto
                {
                  ObjectTypes = new[]
                  {
                    new ObjectTypeCriteriaSettingsDto
                    {
                      // Add to group uses a specific group selection and limits the members being
                      // added to user objects.
                      Type = ObjectClassNames.User,
                    },
                  },
                },
              },
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
          },

          new RemoveGroupMemberActionDto
          {
            Id = "a33efd08-8780-472c-949c-185653597dd9",
            DisplayName = "Configuration.RemoveFromGroupActionTitle",
            Enabled = true,
            IconIndex = -1,
            GroupSelection = new TargetGroupSelectionDto
            {
              Type = TargetGroupSelectionType.Specific,
              Criteria = new CriteriaItemSettingsDto(),
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
            ObjectSelection = new TargetObjectSelectionDto
            {
              MultipleSelectionEnabled = true,
              CriteriaSettings = new CriteriaSettingsDto
              {
                Mode = CriteriaSettingsMode.Specific,
                Specific = new ObjectTypesCriteriaSettingsDto
                {
                  ObjectTypes = new[]
                  {
                    new ObjectTypeCriteriaSettingsDto
                    {
                      // Remove from group is set up like add to group: a specific group selection,
                      // with targets limited to user objects.
                      Type = ObjectClassNames.User,
                    },
                  },
                },
              },
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
          },

          new EnableAccountActionDto
          {
            Id = "26b52701-9946-45cb-a4f9-0acce655ec9f",
            DisplayName = "Configuration.EnableUserActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectSelection = new TargetObjectSelectionDto
            {
              MultipleSelectionEnabled = true,
              CriteriaSettings = new CriteriaSettingsDto
              {
                Mode = CriteriaSettingsMode.Specific,
                Specific = new ObjectTypesCriteriaSettingsDto
                {
                  ObjectTypes = new[]
                  {
                    new ObjectTypeCriteriaSettingsDto
                    {
                      // Enable account limits targets to user objects and allows multiple
                      // selection. Unlock, which comes earlier, uses an empty CriteriaSettingsDto
                      // instead of a user-only filter.
                      Type = ObjectClassNames.User,
                    },
                  },
                },
              },
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
          },

          new DisableAccountActionDto()
          {
            Id = "45f13fc8-83ed-4c2e-9938-d46f2c982a04",
            DisplayName = "Configuration.DisableUserActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectSelection = new TargetObjectSelectionDto
            {
              MultipleSelectionEnabled = true,
              CriteriaSettings = new CriteriaSettingsDto
              {
                Mode = CriteriaSettingsMode.Specific,
                Specific = new ObjectTypesCriteriaSettingsDto
                {
                  ObjectTypes = new[]
                  {
                    new ObjectTypeCriteriaSettingsDto
                    {
                      // Disable account mirrors enable account, with multiple selection and
                      // targets limited to user objects.
                      Type = ObjectClassNames.User,
                    },
                  },
                },
              },
              ColumnsSettings = new ColumnsCustomizationDto(),
            },
          },
        },
      };
    }


    /// <summary>
    /// Builds four create actions for users, groups, computers and organizational units. Each opens
    /// the new object after creation.
    /// </summary>
    private static ActionGroupDto CreateObjectCreationGroup()
    {
      // One LocationSelectionDto and one FormCustomizationDto instance are shared by reference
      // among all four create actions. Changing either object later changes it for every action in
      // the group.
      var locationSelection = new LocationSelectionDto
      {
        CriteriaSettings = new CriteriaSettingsDto(),
        ColumnsSettings = new ColumnsCustomizationDto(),
      };
      var formCustomization = new FormCustomizationDto
      {
        PredefinedFields = Array.Empty<PredefinedFieldDto>(),
      };

      return new ActionGroupDto
      {
        DisplayName = "Configuration.ObjectCreationActionGroupTitle",
        Enabled = true,
        Actions = new ActionDtoBase[]
        {
          new CreateObjectActionDto
          {
            // Each create action differs from the others only in its fixed Id, title and
            // ObjectType.
            Id = "00a2ece7-5d6e-4d88-b5b1-270914f821de",
            DisplayName = "Configuration.CreateUserActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectType = ObjectClassNames.User,
            ShowObjectAfterCreation = true,
            LocationSelection = locationSelection,
            FormCustomization = formCustomization,
          },

          new CreateObjectActionDto
          {
            Id = "f543c5b3-d828-4dcb-9373-de880ce32cad",
            DisplayName = "Configuration.CreateGroupActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectType = ObjectClassNames.Group,
            ShowObjectAfterCreation = true,
            LocationSelection = locationSelection,
            FormCustomization = formCustomization,
          },

          new CreateObjectActionDto
          {
            Id = "DD8220B9-A455-4012-88E5-50AE0375B4D4",
            DisplayName = "Configuration.CreateComputerActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectType = ObjectClassNames.Computer,
            ShowObjectAfterCreation = true,
            LocationSelection = locationSelection,
            FormCustomization = formCustomization,
          },

          new CreateObjectActionDto
          {
            Id = "cefb99d1-953b-4cb8-a6fe-0ddc8becdc7a",
            DisplayName = "Configuration.CreateOrganizationalUnitActionTitle",
            Enabled = true,
            IconIndex = -1,
            ObjectType = ObjectClassNames.OrganizationalUnit,
            ShowObjectAfterCreation = true,
            LocationSelection = locationSelection,
            FormCustomization = formCustomization,
          },
        },
      };
    }
  }
}

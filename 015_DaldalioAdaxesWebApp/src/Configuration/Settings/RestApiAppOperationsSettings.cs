/*
 * Builds operation permissions for a web interface configured as the REST API app, on top of
 * HostAppOperationsSettings. The constructor passes the configured operations to the base
 * InitFromOperations and then marks each browsing-filter object type as readable. The InitFrom
 * overrides decide what each kind of operation grants. Add-member also grants remove-member.
 * Create and modify grants are keyed to browsing-filter types, and rename becomes permission to
 * change only the "name" property. The add-to-group, copy and Exchange-properties overrides are
 * empty, so those operations add nothing here.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.App.Configuration.Settings;

public class RestApiAppOperationsSettings : HostAppOperationsSettings
{
    public RestApiAppOperationsSettings(WebInterfaceConfiguration configuration)
    {
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        // Operations are set up before readable types are added. The Create, Modify and rename
        // overrides read BrowsingFilter.ObjectTypes straight from the configuration, so they do
        // not depend on the loop that follows.
        this.InitFromOperations(configuration.Operations, configuration);

        foreach (var objType in configuration.BrowsingFilter.ObjectTypes)
        {
            this.AddReadableObjectType(objType.ObjectType);
        }
    }

    protected override void InitFromAddMemberOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        base.InitFromAddMemberOperation(operation, configuration);
        // Runs only after the base handling, so allowing add-member always allows removal as well.
        this.RemoveMember.SetIsAllowed();
    }

    /// <summary>
    /// Empty override: whatever the base would do for add-to-group is skipped.
    /// </summary>
    protected override void InitFromAddToGroupOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
    }

    /// <summary>
    /// Empty override: the copy operation grants nothing in this app.
    /// </summary>
    protected override void InitFromCopyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
    }

    protected override void InitFromCreateOperation(CreateOperationDto operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        // When AllowSpecificTypesOnly is false, every browsing-filter type becomes creatable; a
        // filter of user and group allows both. When it is true, only SpecificObjectTypes are
        // allowed, even types that are not in the filter.
        if (operation.AllowSpecificTypesOnly == false)
        {
            foreach (var objType in configuration.BrowsingFilter.ObjectTypes)
            {
                this.Create.AddAllowedType(objType.ObjectType);
            }
        }
        else
        {
            foreach (string objType in operation.SpecificObjectTypes)
            {
                this.Create.AddAllowedType(objType);
            }
        }
    }

    protected override void InitFromModifyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        // Each browsing-filter type gets full property modification. User and inetOrgPerson,
        // compared case-insensitively so that "User" also matches, additionally get O365 property
        // modification.
        foreach (var objType in configuration.BrowsingFilter.ObjectTypes)
        {
            this.Modify.AllowAllPropertiesModification(objType.ObjectType);

            if (IsUser(objType.ObjectType))
            {
                this.Modify.SetIsO365PropertiesModificationAllowed(objType.ObjectType);
            }
        }
    }

    protected override void InitFromEditExchangePropertiesConfiguration(EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration)
    {
    }

    protected override void InitFromRenameOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        foreach (var objType in configuration.BrowsingFilter.ObjectTypes)
        {
            // Rename becomes permission to modify only the "name" property of each browsing-filter
            // type.
            this.Modify.AllowPropertiesModification(objType.ObjectType, new[] { "name" });
        }
    }

    /// <summary>
    /// Ordinal, case-insensitive match on the two user-like object classes; a null objectType
    /// returns false.
    /// </summary>
    private static bool IsUser(string objectType)
    {
        return StringComparer.OrdinalIgnoreCase.Equals(objectType, "user") ||
               StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
    }
    
    private static bool IsGroup(string objectType)
    {
        return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
    }
}

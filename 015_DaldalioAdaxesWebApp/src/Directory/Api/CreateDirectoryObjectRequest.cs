/*
 * Creates a directory object after checking that the operation and the object type are allowed and
 * that the schema class is structural. The handler reads the new object's name from the first
 * value of the class's RDN attribute. It then copies the prepared property list and fills in
 * type-specific defaults. Computers and service accounts get account-type bits in
 * userAccountControl. Users get userAccountControl from the effective property pattern. Active
 * Directory groups get a default groupType, and Azure AD security groups have mail rewritten to
 * mailNickname. Everything is packed into CreateDirectoryObjectOperationParams and run through the
 * operation executor.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// Contains parameters for the request to create a directory object.
/// </summary>
public class CreateDirectoryObjectRequest : ModifyDirectoryObjectRequestBase, IRequest<OperationResult>
{
    /// <summary>
    /// Gets or sets a value specifying the schema class or the auxiliary
    /// class of the new object.
    /// </summary>
    [Required]
    public string? ObjectType { get; set; }

    /// <summary>
    /// Gets or sets an object identifier identifying the parent directory
    /// object that will contain the newly created object.
    /// </summary>
    [Required]
    public DirectoryObjectKey? CreateIn { get; set; }

    /// <summary>
    /// Gets or sets object containing options applied to property
    /// values when creating an object.
    /// </summary>
    public CopyObjectOptionsDto? CopyOptions { get; set; }
}

/// <summary>
/// Handles requests to create directory objects.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<CreateDirectoryObjectRequest, OperationResult>))]
public class CreateDirectoryObjectRequestHandler : AppDirectoryObjectRequestHandlerBase, IRequestHandler<CreateDirectoryObjectRequest, OperationResult>
{
    // WorkstationTrustAccount | PasswordNotRequired
    private const int ComputerAccountFlags = 0x1020;
    /// <summary>
    /// Computer path treats both trust-account bits as marking the account type. A value with
    /// either bit already set is left as it is.
    /// </summary>
    private const int WorkstationTrustAccountFlag = 0x1000;
    private const int ServerTrustAccountFlag = 0x2000;

    /// <summary>
    /// Runs before any default is added, so the defaults below are merged into already prepared
    /// modifications.
    /// </summary>
    private readonly IDirectoryPropertyModificationPreparer modificationPreparer;
    /// <summary>
    /// Used only for users, to look up a default userAccountControl value.
    /// </summary>
    private readonly Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.IEffectivePropertyPatternProvider propertyPatternProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateDirectoryObjectRequestHandler"/> class.
    /// </summary>
    /// <param name="context">An object containing the services used by this class.</param>
    /// <param name="modificationPreparer">An object used to prepare modifications before applying.</param>
    /// <param name="propertyPatternProvider">A service that provides effective property patterns.</param>
    public CreateDirectoryObjectRequestHandler(
        IDirectoryObjectRequestHandlerContext context,
        IDirectoryPropertyModificationPreparer modificationPreparer,
        Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.IEffectivePropertyPatternProvider propertyPatternProvider)
        : base(context)
    {
        this.modificationPreparer = modificationPreparer;
        this.propertyPatternProvider = propertyPatternProvider;
    }

    /// <inheritdoc/>
    public async Task<OperationResult> Handle(CreateDirectoryObjectRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request);
        // The create operation as a whole is checked first, then the specific object type.
        EnsureOperationIsAllowed(ConfigurationRestrictor.Create);
        if (!ConfigurationRestrictor.Create.IsAllowedFor(request.ObjectType))
        {
            throw new Daldalio.Adaxes.Web.Core.Common.Errors.ActionNotAllowedException(string.Format(
                CultureInfo.CurrentCulture, Resources.Strings.ErrorCreateObjectOfTypeTemplate, request.ObjectType));
        }

        // From here on the prepared list is used, both for the name lookup and as the base for the
        // defaults.
        request.Properties = await modificationPreparer.PrepareAsync(request.Properties);

        string rdnAttributeName;
        try
        {
            // An unknown class raises DirectorySchemaItemNotFoundException, which the catch below
            // turns into InvalidRequestException. Auxiliary and abstract classes are rejected
            // here.
            var objClass = Context.SchemaOps.GetObjectClass(request.ObjectType, false);
            if (objClass.Kind != Adaxes.Directory.Schema.ObjectClassKind.Structural)
            {
                throw new Daldalio.Adaxes.Web.Core.Common.Errors.InvalidRequestException(string.Format(
                    CultureInfo.CurrentCulture, Resources.Strings.ErrorCreateObjectTypeNotStructural, request.ObjectType));
            }

            // The RDN attribute name is what identifies the new object's name among the submitted
            // properties.
            rdnAttributeName = objClass.RdnAttribute.ItemName;
        }
        catch (Adaxes.Directory.Schema.DirectorySchemaItemNotFoundException ex)
        {
            throw new Daldalio.Adaxes.Web.Core.Common.Errors.InvalidRequestException(ex.Message);
        }

        // Stays empty when no property matches the RDN attribute or the matching property has no
        // values.
        var objectName = string.Empty;
        foreach (var property in request.Properties)
        {
            if (rdnAttributeName.Equals(property.PropertyName, StringComparison.OrdinalIgnoreCase) && property.Values.Length != 0)
            {
                // Only the first value makes sense for RDN attribute.
                objectName = (string)property.Values[0];
                break;
            }
        }

        // A separate list lets the defaults be appended without changing request.Properties.
        var propertiesList = request.Properties.ToList();

        // CreateIn is marked Required, which is why the null-forgiving operator is used here.
        var container = await GetDirectoryObjectAsync(request.CreateIn!);

        // Only one branch runs. Object types are compared ordinally ignoring case, so "Computer"
        // and "computer" both reach the computer defaults.
        if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "computer"))
        {
            SetDefaultComputerModifications(propertiesList);
        }
        else if (Ldap.ObjectClassNames.ServiceAccountTypes.Contains(request.ObjectType))
        {
            SetDefaultServiceAccountModification(request.ObjectType, propertiesList);
        }
        else if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "user")
            || StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "inetOrgPerson"))
        {
            // The pattern lookup is passed in as a callback, so the container and type are only
            // used when userAccountControl is missing.
            await SetDefaultUserModificationsAsync(
                propertiesList,
                ppItemProvider: propName => GetPropertyPatternItemAsync(
                    container,
                    request.ObjectType,
                    propName));
        }
        else if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "group"))
        {
            SetDefaultGroupModifications(propertiesList, container.DirectoryType);
            // Runs after SetDefaultGroupModifications, which does nothing for Azure AD, so Azure
            // AD groups get only this mail handling.
            if (container.DirectoryType == Adaxes.Directory.DirectoryType.AzureAD)
            {
                UpdateEmailForAzureADGroup(propertiesList);
            }
        }

        // The parent is passed on as a DN key taken from the resolved container, whatever kind of
        // key the request used.
        var createDirObjParams = new CreateDirectoryObjectOperationParams
        {
            CreateIn = new DNDirectoryObjectKey(container.GetObjectDN()),
            ObjectName = objectName,
            ObjectType = request.ObjectType,
            CopyOptions = request.CopyOptions,
            Properties = propertiesList.ToArray(),
            Photo = request.Photo,
            M365 = request.M365,
        };
        var operationResult = await Context.OperationExecutor.ExecuteOperationAsync<
            CreateDirectoryObjectOperationParams, CreateDirectoryObjectOperation>(createDirObjParams);
        return operationResult;
    }

    private static void SetDefaultComputerModifications(
        List<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        // Computer defaults are limited to the account-type bits of userAccountControl.
        EnsureUserAccountControlComputerFlagsSet(properties);
    }

    private void SetDefaultServiceAccountModification(
        string? objectType, List<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        // Every service account type gets the workstation trust bit. Delegated managed service
        // accounts also get a default state property.
        EnsureUserAccountControlServiceAccountFlagsSet(properties);

        if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "msDS-DelegatedManagedServiceAccount"))
        {
            SetDefaultDelegatedMsaModifications(properties);
        }
    }

    private async ValueTask SetDefaultUserModificationsAsync(
        IList<Models.Directory.DirectoryPropertyModificationDto> properties,
        Func<string, Task<Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.PropertyPatternItemMergeResult?>> ppItemProvider)
    {
        // An existing userAccountControl is kept unchanged, even one with no values. Only a
        // missing one is given a default.
        var uacProp = properties.FirstOrDefault(x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));
        if (uacProp == null)
        {
            var uacPatternItemResult = await ppItemProvider("userAccountControl");
            var uacPatternItem = uacPatternItemResult?.MergedItem as Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto.DefaultPropertyPatternItemDto;
            // Falls back to 0 when there is no pattern item, the merged item is not a
            // default-value item, or its default is not a boxed int.
            var uacValue = uacPatternItem?.DefaultValue is int intUacValue ? intUacValue : 0;
            uacProp = new Models.Directory.DirectoryPropertyModificationDto(
                "userAccountControl",
                uacValue);
            properties.Add(uacProp);
        }
    }

    private static void SetDefaultGroupModifications(
        IList<Models.Directory.DirectoryPropertyModificationDto> properties,
        Adaxes.Directory.DirectoryType directoryType)
    {
        // Only Active Directory groups get a default groupType. Groups in other directories keep
        // whatever was submitted.
        if (directoryType == Adaxes.Directory.DirectoryType.ActiveDirectory)
        {
            var groupTypeProp = properties.FirstOrDefault(x => x.PropertyName.Equals("groupType", StringComparison.OrdinalIgnoreCase));
            if (groupTypeProp == null)
            {
                // Global security group.
                var value = unchecked((int)0x80000002);
                properties.Add(new Models.Directory.DirectoryPropertyModificationDto(
                    "groupType",
                    DirectoryValueType.Integer,
                    new object[] { value }));
            }
        }
    }

    private static void UpdateEmailForAzureADGroup(IList<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        // Security is assumed when adm-AzureGroupType is missing or does not have exactly one
        // value.
        var groupType = Adaxes.Interop.Adsi.AzureADGroupType.Security;
        var groupTypeProp = properties.FirstOrDefault(x => x.PropertyName.Equals("adm-AzureGroupType", StringComparison.OrdinalIgnoreCase));
        if (groupTypeProp is not null && groupTypeProp.Values.Length == 1)
        {
            groupType = (Adaxes.Interop.Adsi.AzureADGroupType)(int)groupTypeProp.Values[0]!;
        }

        // For any other Azure AD group type, mail is passed on unchanged.
        if (groupType == Adaxes.Interop.Adsi.AzureADGroupType.Security)
        {
            var emailProp = properties.FirstOrDefault(x => x.PropertyName.Equals("mail", StringComparison.OrdinalIgnoreCase));
            if (emailProp is not null && emailProp.Values.Length == 1)
            {
                // For security groups, the part of the email before '@' is stored as the mailNickname.
                var email = (string)emailProp.Values[0]!;
                // The property is renamed even when the value has no '@'. In that case the whole
                // string becomes the nickname.
                emailProp.PropertyName = "mailNickname";
                var at = email.IndexOf('@');
                if (at >= 0)
                {
                    // With '@' at index 4 the stored value becomes the first four characters.
                    emailProp.Values[0] = email[..at];
                }
            }
        }
    }

    private static void EnsureUserAccountControlComputerFlagsSet(List<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        // FindIndex matches the name ignoring case, so an existing entry is found whatever its
        // casing.
        var uacPropIndex = properties.FindIndex(x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));
        if (uacPropIndex < 0)
        {
            properties.Add(new Models.Directory.DirectoryPropertyModificationDto(
                "userAccountControl",
                ComputerAccountFlags));
            return;
        }

        var uacProp = properties[uacPropIndex];
        // An entry with no values is filled in place, and the Integer type is set so the new value
        // is written as a number.
        if (uacProp.Values.IsNullOrEmpty())
        {
            // We have such property with no values, assume its value as the computer account flags.
            uacProp.PropertyType = DirectoryValueType.Integer;
            uacProp.Values = new object[] { ComputerAccountFlags };
            return;
        }

        int uac;
        try
        {
            // A value that is not a boxed int throws InvalidCastException. The entry is then left
            // as submitted.
            uac = (int)uacProp.Values[0]!;
        }
        catch (InvalidCastException)
        {
            // Any other type - ignore
            return;
        }

        // Bits outside a present mask are not counted. With mask 0x200 and value 0x1200, the
        // 0x1000 bit is ignored, so the value becomes 0x1220 and the mask becomes 0x1220.
        if (IsAnyComputerFlagSet(uac, uacProp.Mask))
        {
            // Do not alter.
            return;
        }
        else
        {
            // Set Account type flag.
            uacProp.Values = new object[] { uac | ComputerAccountFlags };
            // A null mask is left null. A present mask gets the same bits, so the added flags are
            // covered by it.
            if (uacProp.Mask is not null)
            {
                uacProp.Mask |= ComputerAccountFlags;
            }
        }
    }

    /// <summary>
    /// Differs from the computer path: only the workstation trust bit is ensured, and an entry with
    /// no values is kept while a second userAccountControl entry is added.
    /// </summary>
    private void EnsureUserAccountControlServiceAccountFlagsSet(List<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        var uacProp = properties.Find(p => StringComparer.OrdinalIgnoreCase.Equals(p.PropertyName, "userAccountControl"));
        if (uacProp == null || uacProp.Values.IsNullOrEmpty())
        {
            properties.Add(new Models.Directory.DirectoryPropertyModificationDto(
                "userAccountControl",
                WorkstationTrustAccountFlag));
            return;
        }

        int uac;
        try
        {
            uac = (int)uacProp.Values[0]!;
        }
        catch (InvalidCastException)
        {
            return;
        }

        if (uacProp.Mask.HasValue)
        {
            // The value is narrowed to the mask before testing and writing back. With mask 0xFFFF,
            // a value of 0x10200 becomes 0x0200 and is then written as 0x1200.
            uac &= uacProp.Mask.Value;
        }

        if ((uac & WorkstationTrustAccountFlag) != 0)
        {
            return;
        }

        uac |= WorkstationTrustAccountFlag;
        // The flag joins the mask too, as in the computer path, or it would not be written.
        uacProp.Values = [uac];
        uacProp.Mask |= WorkstationTrustAccountFlag;
    }

    /// <summary>
    /// A bit counts as set only when the value has it and the mask is null or includes it. This is
    /// checked for the workstation bit and then the server bit.
    /// </summary>
    private static bool IsAnyComputerFlagSet(int userAccountControlValue, int? userAccountControlMask)
    {
        if ((userAccountControlMask is null
            || (userAccountControlMask & WorkstationTrustAccountFlag) != 0)
        && (userAccountControlValue & WorkstationTrustAccountFlag) != 0)
        {
            return true;
        }
        if ((userAccountControlMask is null
            || (userAccountControlMask & ServerTrustAccountFlag) != 0)
        && (userAccountControlValue & ServerTrustAccountFlag) != 0)
        {
            return true;
        }

        return false;
    }

    private static void SetDefaultDelegatedMsaModifications(IList<Models.Directory.DirectoryPropertyModificationDto> properties)
    {
        // A state already present in the submitted list is never overwritten, even one with no
        // values.
        var msaStateProp = properties.FirstOrDefault(x => x.PropertyName.Equals("msDS-DelegatedMSAState", StringComparison.OrdinalIgnoreCase));
        if (msaStateProp == null)
        {
            var value = 0;
            properties.Add(new Models.Directory.DirectoryPropertyModificationDto(
                "msDS-DelegatedMSAState",
                DirectoryValueType.Integer,
                new object[] { value }));
        }
    }

    private Task<Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.PropertyPatternItemMergeResult?> GetPropertyPatternItemAsync(
        IDirectoryObject container, string? objectType, string propName)
    {
        // Builds an object of the requested type under the container, named by a fixed string, so
        // the provider has an object of that type and place to resolve the effective pattern item
        // against.
        var instance = container.As<IDirectoryContainer>().CreateHere("78C7A5A2-5425-4704-8C7F-9648BECFBDEC", objectType!);
        return propertyPatternProvider.GetEffectivePropertyPatternItemAsync(instance, propName);
    }
}

/*
 * Carries a MediatR query whose handler returns a DirectoryObjectRequirementsDto. The request
 * names a target, the candidate root nodes and the criteria settings. Its payload bundles the
 * objects and the operation-specific options that the requirements are worked out for.
 */
using System;
using MediatR;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;

public class GetDirectoryObjectRequirementsRequest : IRequest<DirectoryObjectRequirementsDto>
{
    public DirectoryObjectRequirementsTarget Target { get; set; }

    public DirectoryRootDto[] TopNodes { get; set; }

    public CriteriaSettingsDto CriteriaSettings { get; set; }

    public GetDirectoryObjectRequirementsPayload Payload { get; set; }
}

public class GetDirectoryObjectRequirementsPayload
{
    public DirectoryObjectKey[] ObjectIds { get; set; }

    public string ObjectType { get; set; }

    public string Property { get; set; }

    /// <summary>
    /// Not nullable, so when the caller leaves it unset it takes the enum's default value rather
    /// than meaning "not supplied".
    /// </summary>
    public AzureADGroupType EntraIdGroupType { get; set; }

    /// <summary>
    /// Nullable, so null means no recipient type was given.
    /// </summary>
    public ExchangePropertiesRecipientType? RecipientType { get; set; }

    public MoveMailboxMode? MoveMailboxMode { get; set; }

    public ConvertMailboxType[] MailboxConvertTypes { get; set; }

    /// <summary>
    /// Null when no custom command applies.
    /// </summary>
    public Guid? CustomCommandId { get; set; }
    public SelectObjectParametersDto SelectObjectParams { get; set; }

    public ResetMfaRequirementsParamsDto ResetMfaParams { get; set; }
}

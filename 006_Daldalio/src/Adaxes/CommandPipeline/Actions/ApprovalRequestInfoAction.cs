/*
 * Holds the approvers of an approval request as GUID lists and flags inside a lazily created
 * RequestApproversInfo. These are exposed both as directory-serialized members and through
 * ApproversInfo. WriteXml emits the base content followed by an approvers element whose content
 * comes from the approvers object's own serializer. On reading, ReadXmlPrepare clears that object,
 * and ReadXmlSubElement refills it when it meets the approvers element.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

// ReSharper disable once InconsistentNaming
[DirectorySerializable]
[ComVisible(true)]
[XmlSchemaProvider("GetSchema")]
public class ApprovalRequestInfoAction : ActionBase, IAdmApprovalRequestInfoAction
{
    /// <summary>
    /// Backing field for RequestApprovers; it stays null until the first access creates it.
    /// </summary>
    private RequestApproversInfo? approvers;

    private static readonly XmlQualifiedName xsdTypeQualifiedName = new(xsdType, XmlSerializationHelper.AdaxesCoreNamespace);

    private const string currentVersion = "1.0";
    private const string xsdType = "ApprovalRequestInfoAction";
    private const string tagApprovers = "approvers";

    public ApprovalRequestInfoAction()
    {
    }

    public ApprovalRequestInfoAction(ClientContext? clientContext, bool pipelined) : base(clientContext, pipelined)
    {
    }

    /// <summary>
    /// Reading this property creates the approvers object if needed, so it never returns null.
    /// </summary>
    public IAdmRequestApproversInfo ApproversInfo => RequestApprovers;

    public override bool IsOperationOfType(IAdmTop? targetObjectArg, string? typeArg)
    => string.Compare("approval request info", typeArg, StringComparison.OrdinalIgnoreCase) == 0;

    public override void WriteXml(XmlWriter? writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException("writer");
        }

        // Base content is written before the approvers element, and on reading ReadXmlSubElement
        // also tries the base elements first.
        base.WriteXml(writer);

        writer.WriteStartElement(tagApprovers, XmlSerializationHelper.AdaxesCoreNamespace);
        ((IXmlSerializable)ApproversInfo).WriteXml(writer);
        writer.WriteEndElement();
    }

    public static XmlQualifiedName GetSchema(XmlSchemaSet? schemas)
    {
        if (schemas == null)
        {
            throw new ArgumentNullException("schemas");
        }

        schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

        return xsdTypeQualifiedName;
    }

    protected override void ReadXmlPrepare(out object? state)
    {
        base.ReadXmlPrepare(out state);

        // Clearing first means a reused instance keeps no approvers from earlier data, and a
        // document without an approvers element gives an empty set.
        ApproversInfo.Clear();
    }

    protected override bool ReadXmlSubElement(XmlReader? reader, object? state)
    {
        // Base elements take priority. Only elements the base does not recognize are checked
        // against the approvers tag, and returning false leaves the element to the caller.
        if (base.ReadXmlSubElement(reader, state))
        {
            return true;
        }
        if (reader!.IsStartElement(tagApprovers, XmlSerializationHelper.AdaxesCoreNamespace))
        {
            ((IXmlSerializable)ApproversInfo).ReadXml(reader);

            return true;
        }

        return false;
    }

    protected override XmlQualifiedName XsdTypeQualifiedName
        => xsdTypeQualifiedName;

    protected override string CurrentVersion => currentVersion;

    /// <summary>
    /// The GUID list properties forward to the approvers object, and assigning null stores an empty
    /// array instead.
    /// </summary>
    [DirectorySerializableMember("adm-TrusteeApproversGuid")]
    internal Guid[] TrusteeApproversGuid
    {
        get => RequestApprovers.TrusteeApproversGuid;
        set => RequestApprovers.TrusteeApproversGuid = value ?? [];
    }

    [DirectorySerializableMember("adm-GroupApproversGuid")]
    internal Guid[] GroupApproversGuid
    {
        get => RequestApprovers.GroupApproversGuid;
        set => RequestApprovers.GroupApproversGuid = value ?? [];
    }

    /// <summary>
    /// The property name differs from the directory attribute it is bound to.
    /// "adm-ManagersOfTargetObjectGuid" maps to the cached managers list.
    /// </summary>
    [DirectorySerializableMember("adm-ManagersOfTargetObjectGuid")]
    internal Guid[] CachedManagerOrOwnersOfTargetObject
    {
        get => RequestApprovers.CachedManagersOfTargetObjectGuid;
        set => RequestApprovers.CachedManagersOfTargetObjectGuid = value ?? [];
    }

    [DirectorySerializableMember("adm-OwnersOfTargetObjectOUGuid")]
    internal Guid[] CachedOwnersOfTargetObjectOU
    {
        get => RequestApprovers.CachedOwnersOfTargetObjectOuGuid;
        set => RequestApprovers.CachedOwnersOfTargetObjectOuGuid = value ?? [];
    }

    /// <summary>
    /// The boolean flags pass straight through to the approvers object with no conversion.
    /// </summary>
    [DirectorySerializableMember("adm-ManagerOfTrusteeIsApprover")]
    public bool ManagerOfTrusteeIsApprover
    {
        get => RequestApprovers.ManagerOfTrusteeIsApprover;
        set => RequestApprovers.ManagerOfTrusteeIsApprover = value;
    }

    [DirectorySerializableMember("adm-OwnerOfRequestorOUIsApprover")]
    public bool OwnerOfRequestorOUIsApprover
    {
        get => RequestApprovers.OwnerOfRequestorOUIsApprover;
        set => RequestApprovers.OwnerOfRequestorOUIsApprover = value;
    }

    [DirectorySerializableMember("adm-ManagerOfTargetObjectIsApprover")]
    public bool ManagerOfTargetObjectIsApprover
    {
        get => RequestApprovers.ManagerOfTargetObjectIsApprover;
        set => RequestApprovers.ManagerOfTargetObjectIsApprover = value;
    }

    [DirectorySerializableMember("adm-OwnerOfTargetObjectOUIsApprover")]
    public bool OwnerOfTargetObjectOUIsApprover
    {
        get => RequestApprovers.OwnerOfTargetObjectOUIsApprover;
        set => RequestApprovers.OwnerOfTargetObjectOUIsApprover = value;
    }

    /// <summary>
    /// The object is built from ClientContext and Pipelined as they are at first access; later
    /// changes to them do not rebuild it.
    /// </summary>
    private RequestApproversInfo RequestApprovers
    {
        get
        {
            approvers ??= new RequestApproversInfo(ClientContext, Pipelined);
            return approvers;
        }
    }

    protected override void BuildOperationTypes(IAdmTop? targetObject, IList<string>? operationTypes)
    {
        if (operationTypes == null)
        {
            throw new ArgumentNullException("operationTypes");
        }

        operationTypes.Add("approval request info");
    }

    protected override object? ExecuteAction(IAdmTop? targetObject)
    {
        throw new NotImplementedException();
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext? context)
    {
        ExceptionHelper.ThrowIfNull(context, nameof(context));

        // The label is fixed and does not depend on the target object or on the approvers held.
        context.ResultBuilder.SetPrimaryItem(ActionNameTemplates.RequestApprovalInfoPresentCapitalized);
    }
}

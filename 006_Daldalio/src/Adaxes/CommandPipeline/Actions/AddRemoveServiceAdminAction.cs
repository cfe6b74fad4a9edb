/*
 * Adds or removes a trustee, identified by a SID, as an administrator on the target's admin
 * manager, and supports XML round-tripping and a display string for the action. The SID is stored
 * as a Sid object and exposed as a byte array. The trustee's display name is resolved lazily and
 * dropped whenever the SID changes. ReadXmlAttributes restores the SID and operation that WriteXml
 * emits, and ExecuteAction dispatches on the operation to AddAdministrator or RemoveAdministrator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Strings = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

// ReSharper disable once InconsistentNaming
[ComVisible(true)]
[XmlSchemaProvider("GetSchema")]
public class AddRemoveServiceAdminAction : ActionBase, IAdmAddRemoveServiceAdminAction
{
    /// <summary>
    /// Null means no trustee is set; execution then does nothing, and the display name becomes the
    /// not-available text.
    /// </summary>
    private Sid? trusteeSid;
    /// <summary>
    /// Cached display name for trusteeSid. The TrusteeSid setter clears it so that
    /// BuildOperationDisplayData resolves the name of the new SID.
    /// </summary>
    private string? trusteeName;
    /// <summary>
    /// The Operation setter admits only APPEND or DELETE, but ReadXmlAttributes accepts any defined
    /// enum member. Other values make execution a no-op and the display show not-available.
    /// </summary>
    private ADS_PROPERTY_OPERATION_ENUM operation;

    private static readonly XmlQualifiedName xsdTypeQualifiedName = new(xsdType, XmlSerializationHelper.AdaxesCoreNamespace);

    private const string currentVersion = "1.0";
    private const string xsdType = "AddRemoveServiceAdminAction";
    private const string trusteeSidAttr = "trusteeSid";
    private const string operationAttr = "operation";

    public AddRemoveServiceAdminAction()
    {
    }

    public AddRemoveServiceAdminAction(ClientContext? clientContext, bool pipelined) : base(clientContext, pipelined)
    {
    }

    public object? TrusteeSid
    {
        // Each read builds a fresh byte array from the SID's binary form, so changing the returned
        // array leaves the stored SID unchanged.
        get
        {
            if (trusteeSid == null)
            {
                return null;
            }
            var binarySid = new byte[trusteeSid.BinaryLength];
            trusteeSid.GetBinaryForm(binarySid, 0);
            return binarySid;
        }
        set
        {
            // A non-null value must be a byte array that holds a binary SID; any other object type
            // makes the cast throw InvalidCastException.
            Sid? newTrusteeSid = value != null ? new Sid((byte[])value, 0) : null;

            // Setting the same SID again keeps the cached name. Any change, including to null,
            // resets the name.
            if (!Equals(trusteeSid, newTrusteeSid))
            {
                trusteeSid = newTrusteeSid;
                trusteeName = null;
            }
        }
    }

    public ADS_PROPERTY_OPERATION_ENUM Operation
    {
        get => operation;
        set
        {
            // Every other member is rejected. For example, ADS_PROPERTY_CLEAR throws
            // ArgumentOutOfRangeException and leaves operation unchanged.
            if (value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND && value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
            {
                throw new ArgumentOutOfRangeException("value");
            }
            operation = value;
        }
    }

    /// <summary>
    /// The check ignores case and the target object; a null typeArg compares unequal, so the method
    /// returns false.
    /// </summary>
    public override bool IsOperationOfType(IAdmTop? targetObjectArg, string? typeArg)
        => string.Compare("add/remove service admins", typeArg, StringComparison.OrdinalIgnoreCase) == 0;

    public override void WriteXml(XmlWriter? writer)
    {
        if (writer == null)
        {
            throw new ArgumentNullException("writer");
        }

        // The SID is written in string form only when it is set, so on read a missing attribute
        // means no trustee.
        if (trusteeSid != null)
        {
            writer.WriteAttributeString(trusteeSidAttr, null, trusteeSid.ToString());
        }

        // The operation is stored as its integer value, and ReadXmlAttributes checks that value
        // against the enum when reading it back.
        XmlSerializationHelper.WriteIntAttribute(writer, operationAttr, null, (int)operation);

        base.WriteXml(writer);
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

    protected override void ReadXmlAttributes(XmlReader? reader, object? state)
    {
        base.ReadXmlAttributes(reader, state);

        var sStrSid = XmlSerializationHelper.ReadStringAttribute(reader, trusteeSidAttr, null, false);

        // A null or empty attribute gives no trustee; otherwise the Sid string constructor parses
        // the value.
        trusteeSid = !string.IsNullOrEmpty(sStrSid) ? new Sid(sStrSid) : null;

        var argOpCode = XmlSerializationHelper.ReadIntAttribute(reader, operationAttr, null, true);

        // An integer that is not a defined enum value is rejected before the cast.
        ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_PROPERTY_OPERATION_ENUM), argOpCode);
        operation = (ADS_PROPERTY_OPERATION_ENUM)argOpCode;
    }

    protected override XmlQualifiedName XsdTypeQualifiedName
        => xsdTypeQualifiedName;

    protected override string CurrentVersion => currentVersion;

    protected override void BuildOperationTypes(IAdmTop? targetObject, IList<string>? operationTypes)
    {
        if (operationTypes == null)
        {
            throw new ArgumentNullException("operationTypes");
        }

        operationTypes.Add("add/remove service admins");
    }

    protected override object? ExecuteAction(IAdmTop? targetObject)
    {
        if (targetObject == null)
        {
            throw new ArgumentNullException("targetObject");
        }
        CheckTargetObject(targetObject, true);

        if (targetObject is not IConfigurationSetAdminManager adminManager)
        {
            throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                Strings.ErrorObjectNotImplementInterfaceTemplate,
                typeof(IAdmConfigurationSetAdministratorManager).FullName));
        }

        // The getter returns null when no SID is set, and casting null succeeds, so the check
        // below ends execution without calling the admin manager.
        var trusteeSidBinary = (byte[])TrusteeSid!;
        if (trusteeSidBinary == null)
        {
            return null;
        }

        // Operations other than APPEND and DELETE match no case, and the method still returns
        // null.
        switch (operation)
        {
            case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                adminManager.AddAdministrator(trusteeSidBinary);
                break;
            case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                adminManager.RemoveAdministrator(trusteeSidBinary);
                break;
        }

        return null;
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext? context)
    {
        ExceptionHelper.ThrowIfNull(context, nameof(context));

        // The name is resolved once and then reused until the SID changes.
        trusteeName ??= GetTrusteeName(trusteeSid);

        string? statusTemplate = operation switch
        {
            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND => ActionNameTemplates.AddServiceAdminPresentCapitalized,
            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE => ActionNameTemplates.RemoveServiceAdminPresentCapitalized,
            _ => null
        };
        // Reached for any operation other than APPEND or DELETE.
        if (statusTemplate==null)
        {
            context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable);
            return;
        }

        // The trustee name is wrapped by the formatter's EncloseObjectName and placed into the add
        // or remove template.
        var primary = string.Format(
            CultureInfo.CurrentCulture, 
            statusTemplate,
            context.Formatter.EncloseObjectName(trusteeName));

        context.ResultBuilder.SetPrimaryItem(primary);
    }

    /// <summary>
    /// Well-known principals are checked first and get their fixed display name. Every other SID
    /// falls back to an account-name lookup.
    /// </summary>
    internal static string GetTrusteeName(Sid? trusteeSid)
    {
        if (trusteeSid == null)
        {
            return Strings.NotAvailable;
        }
        if (WellKnownSecurityPrincipalInfo.IsWellKnown(trusteeSid))
        {
            return WellKnownSecurityPrincipalInfo.GetInfo(trusteeSid).DisplayName;
        }
        return ObjectNameHelper.GetUserAccountName(trusteeSid);
    }
}

/*
 * Deletes a user's home directory, either always or only if it is empty, and then applies any
 * remaining property changes through the SetPropertiesAction base. New property lists start with
 * entries that clear homeDirectory and homeDrive. ExecuteAction removes those entries after the
 * delete and passes the rest to the base only if something remains. The delete condition is saved
 * both as an integer XML attribute and as the adm-DeleteCondition directory attribute.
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
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Serialization;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
  [Directory.Serialization.DirectorySerializable]
  [ComVisible(true)]
  [XmlSchemaProvider("GetSchema")]
  public class DeleteHomeDirectoryAction : SetPropertiesAction, IAdmDeleteHomeDirectoryAction, IAdmAction,
    IAdmSetPropertiesAction
  {
    public DeleteHomeDirectoryAction() {}

    public DeleteHomeDirectoryAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined) {}

    [DirectorySerializableMember("adm-DeleteCondition")]
    public ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM DeleteCondition
    {
      get { return deleteCondition; }
      set { deleteCondition = value; }
    }

    public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
    {
      // The action's own type is checked first, and the base set-properties types are checked
      // after it.
      if (string.Compare("delete home directory", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return true;
      }
      return base.IsOperationOfType(targetObjectArg, typeArg);
    }

    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }

      // Stored as the enum's integer value. It is written before base.WriteXml because attributes
      // must come before any child content.
      XmlSerializationHelper.WriteIntAttribute(
        writer,
        attrDeleteCondition,
        null,
        (int)DeleteCondition);

      base.WriteXml(writer);
    }

    public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
    {
      if (schemas == null)
      {
        throw new ArgumentNullException("schemas");
      }
      schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
      return xsdTypeQualifiedName;
    }

    protected override void ReadXmlAttributes(XmlReader reader, object state)
    {
      base.ReadXmlAttributes(reader, state);

      // Read as an integer and checked against the enum before the cast, so an undefined number
      // throws instead of becoming an invalid enum value.
      int deleteCondition = XmlSerializationHelper.ReadIntAttribute(
        reader,
        attrDeleteCondition,
        null,
        true);

      ExceptionHelper.ThrowIfValueNotInEnum(
        typeof(ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM),
        deleteCondition);
      DeleteCondition = (ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM)deleteCondition;
    }

    protected override XmlQualifiedName XsdTypeQualifiedName
    {
      get { return xsdTypeQualifiedName; }
    }

    protected override string CurrentVersion
    {
      get { return currentVersion; }
    }

    protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
    {
      if (operationTypes == null)
      {
        throw new ArgumentNullException("operationTypes");
      }
      // The list gets the base set-properties types first and then this action's own type.
      base.BuildOperationTypes(targetObject, operationTypes);
      operationTypes.Add("delete home directory");
    }

    protected override object ExecuteAction(IAdmTop targetObject, AdmPropertyList propertyListCopy)
    {
      if (targetObject == null)
      {
        throw new ArgumentNullException("targetObject");
      }
      CheckTargetObject(targetObject, true);
      if (propertyListCopy == null)
      {
        throw new ArgumentNullException("propertyListCopy");
      }

      IAdmUser user = targetObject as IAdmUser;
      // Only users can be targets; anything else throws InvalidCastException.
      if (!(targetObject is IAdmUser))
      {
        throw new InvalidCastException(
          string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IAdmUser)));
      }

      // The directory is deleted first, with the configured condition, before any property update.
      user.DeleteHomeDirectory(DeleteCondition);

      // The two clear entries added by CreatePropertyList are removed from the copy, so the base
      // update doesn't apply them again after DeleteHomeDirectory.
      if (AdmPropertyList.IsEntryInCache(propertyListCopy, attrHomeDirectory))
      {
        propertyListCopy.ResetPropertyItem(attrHomeDirectory);
      }
      if (AdmPropertyList.IsEntryInCache(propertyListCopy, attrHomeDrive))
      {
        propertyListCopy.ResetPropertyItem(attrHomeDrive);
      }

      // If the list held only the two clear entries, its count is now 0 and no base update runs.
      if (propertyListCopy.PropertyCount > 0)
      {
        base.ExecuteAction(targetObject, propertyListCopy);
      }

      return null;
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
    {
      ExceptionHelper.ThrowIfNull(context, "context");

      string format;
      // Template order: a user-type wording, then own-account wording, then a generic template
      // with the target's display name inserted.
      if (context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
      {
        format = ActionNameTemplates.ManageHomeDirectoryActionDeleteTheUserCapitalized;
      }
      else if (context.IsTargetObjectOwnAccount)
      {
        format = ActionNameTemplates.ManageOwnHomeDirectoryActionDeleteCapitalized;
      }
      else
      {
        string targetTemplate;
        if (context.ObjTypeFormat)
        {
          targetTemplate = ActionNameTemplates.ManageHomeDirectoryActionDeletePresentCapitalized;
        }
        else
        {
          targetTemplate = ActionNameTemplates.ManageHomeDirectoryActionDeleteTargetObjectDefinedCapitalized;
        }
        format = string.Format(CultureInfo.CurrentCulture,
                               targetTemplate,
                               context.GetTargetObjectDisplayName());
      }

      // Only the "if empty" condition adds a suffix, for example "<text> " followed by
      // OnlyIfEmptySuffix.
      if (deleteCondition == ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM.ADM_USERHOMEDIRECTORYDELETECONDITION_IFEMPTY)
      {
        format = format + " " + ActionNameTemplates.OnlyIfEmptySuffix;
      }

      context.ResultBuilder.SetPrimaryItem(format, null);
    }

    /// <summary>
    /// Always false: the operation name for this action never carries additional data.
    /// </summary>
    protected override bool CanOperationNameContainAdditionalData(IAdmObject targetObject)
    {
      return false;
    }

    /// <summary>
    /// Each new property list starts with clear operations for homeDirectory and homeDrive, on top
    /// of whatever the base list holds.
    /// </summary>
    protected override AdmPropertyList CreatePropertyList()
    {
      AdmPropertyList propertyList = base.CreatePropertyList();

      IADsPropertyEntry homeDirectory = new AdsPropertyEntry();
      homeDirectory.Name = attrHomeDirectory;
      homeDirectory.ADsType = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
      homeDirectory.ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
      propertyList.PutPropertyItem(homeDirectory);

      IADsPropertyEntry homeDrive = new AdsPropertyEntry();
      homeDrive.Name = attrHomeDrive;
      homeDrive.ADsType = ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING;
      homeDrive.ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR;
      propertyList.PutPropertyItem(homeDrive);

      return propertyList;
    }

    private ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM deleteCondition;

    private const string xsdType = "DeleteHomeDirectoryAction";
    private static readonly XmlQualifiedName xsdTypeQualifiedName =
      new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);

    private const string currentVersion = "1.0";
    private const string attrDeleteCondition = "deleteCondition";
    /// <summary>
    /// Names of the user attributes that these clear entries target and that ExecuteAction later
    /// removes from the copy.
    /// </summary>
    private const string attrHomeDirectory = "homeDirectory";
    private const string attrHomeDrive = "homeDrive";
  }
}

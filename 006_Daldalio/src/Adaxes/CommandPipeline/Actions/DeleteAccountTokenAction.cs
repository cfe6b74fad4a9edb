/*
 * Deletes account tokens of the target object: the token with the configured name, or all tokens
 * when the name is null or empty. ExecuteAction and the display text test the name the same way,
 * so the description matches what runs. The name is saved only as an optional XML attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
  [ComVisible(true)]
  [XmlSchemaProvider("GetSchema")]
  public class DeleteAccountTokenAction : ActionBase
  {
    private const string currentVersion = "1.0";

    private const string xsdType = "DeleteAccountTokenAction";

    private const string attrName = "name";

    private const string operationType = "create/delete account token";

    private string name;

    public DeleteAccountTokenAction()
    {
    }

    public DeleteAccountTokenAction(ClientContext clientContext, bool pipelined)
      : base(clientContext, pipelined)
    {
    }

    public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
    {
      // Matches case-insensitively against the same constant that BuildOperationTypes adds, so the
      // two stay consistent.
      return StringComparer.OrdinalIgnoreCase.Equals(operationType, typeArg);
    }

    protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
    {
      ExceptionHelper.ThrowIfNull(operationTypes, "operationTypes");
      operationTypes.Add(operationType);
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
    {
      // A null or empty name means every token is deleted, and the "delete all" template takes
      // only the target's display name.
      if (String.IsNullOrEmpty(name))
      {
        string deleteAll = String.Format(CultureInfo.CurrentCulture,
                                         ActionNameTemplates.DeleteAllApiTokensTemplate,
                                         context.GetTargetObjectDisplayName());
        context.ResultBuilder.SetPrimaryItem(deleteAll, null);
        return;
      }

      string itemName = String.Format(CultureInfo.CurrentCulture,
                                      ActionNameTemplates.DeleteApiTokenByNameTemplate,
                                      context.Formatter.EnclosePropertyValue(name),
                                      context.GetTargetObjectDisplayName());

      context.ResultBuilder.SetPrimaryItem(itemName, null);
    }

    protected override object ExecuteAction(IAdmTop targetObject)
    {
      ExceptionHelper.ThrowIfNull(targetObject, "targetObject");
      CheckTargetObject(targetObject, true);

      // The target must implement IAccountTokenOps; any other object throws InvalidCastException
      // instead of being skipped.
      IAccountTokenOps accountTokenOps = targetObject as IAccountTokenOps;
      if (accountTokenOps == null)
      {
        throw new InvalidCastException(
          string.Format(
            CultureInfo.CurrentCulture,
            Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
            typeof(IAccountTokenOps)));
      }

      // This is the same empty-name rule as in the display text, for example Name "" calls
      // DeleteAllTokens and Name "ci" calls DeleteToken("ci").
      if (String.IsNullOrEmpty(name))
      {
        accountTokenOps.DeleteAllTokens();
      }
      else
      {
        accountTokenOps.DeleteToken(name);
      }

      return null;
    }

    protected override XmlQualifiedName XsdTypeQualifiedName
    {
      get { return xsdTypeQualifiedName; }
    }

    protected override string CurrentVersion
    {
      get { return currentVersion; }
    }

    public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
    {
      ExceptionHelper.ThrowIfNull(schemas, "schemas");

      schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

      return xsdTypeQualifiedName;
    }

    #region XML serialization

    public override void WriteXml(XmlWriter writer)
    {
      ExceptionHelper.ThrowIfNull(writer, "writer");

      // The attribute is left out for an empty name, so an absent attribute stands for "delete
      // all".
      if (!string.IsNullOrEmpty(name))
      {
        writer.WriteAttributeString(attrName, null, name);
      }

      // Called after the attribute is written, because XmlWriter accepts attributes only before
      // any child content that the base may write.
      base.WriteXml(writer);
    }

    protected override void ReadXmlAttributes(XmlReader reader, object state)
    {
      base.ReadXmlAttributes(reader, state);

      // Assigns through the property. The result may be null when the attribute is absent, which
      // again means "delete all".
      Name = XmlSerializationHelper.ReadStringAttribute(reader, attrName, null, false);
    }

    #endregion

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    private static readonly XmlQualifiedName xsdTypeQualifiedName =
      new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);
  }
}

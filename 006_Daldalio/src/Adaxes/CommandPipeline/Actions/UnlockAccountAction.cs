using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management.Automation;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Directory;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
  /// <summary>
  /// Represents operation of unlocking user accounts.
  /// </summary>
  [DirectorySerializable]
  [ComVisible(true)]
  [XmlSchemaProvider("GetSchema")]
  [SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", Justification = "This namespace is designed this way to better separate different actions from each other.")]
  public class UnlockAccountAction : ActionBase
  {
    private const string xsdType = "UnlockAccountAction";
    private const string currentVersion = "1.0";
    /// <summary>
    /// Shared by XsdTypeQualifiedName and GetSchema so both report the same type name.
    /// </summary>
    private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(xsdType, "http://daldalio.com/adaxes");

    /// <summary>
    /// Initializes a new instance of the <see cref="UnlockAccountAction"/> class.
    /// </summary>
    public UnlockAccountAction() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="UnlockAccountAction"/> class.
    /// </summary>
    /// <param name="clientContext"> 
    /// The context in which this action was initiated. May be required for further
    /// execution of the command. 
    /// </param>
    /// <param name="pipelined">Indicates that command may need to write output to stream.</param>
    public UnlockAccountAction(ClientContext clientContext, bool pipelined)
      : base(clientContext, pipelined) { }

    /// <summary>
    /// Gets the type of the command result of
    /// <see cref="ICommand.ExecuteAndAnswerAsXml"/> method.
    /// </summary>
    protected override XmlQualifiedName XsdTypeQualifiedName
    {
      get
      {
        return xsdTypeQualifiedName;
      }
    }

    /// <summary>
    /// Gets the current version of serialized representation of the command.
    /// </summary>
    protected override string CurrentVersion
    {
      get { return currentVersion; }
    }

    /// <summary>
    /// Builds a XSD type of this class and adds it to <paramref name="schemas"/> collection.
    /// </summary>
    /// <param name="schemas">Collection for XSD schemas used in generation of XSD type.</param>
    /// <returns>A XSD type name.</returns>
    public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
    {
      if (schemas == null)
        throw new ArgumentNullException("schemas");

      // The returned type name is resolved against the core schema added to the set here.
      schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

      return xsdTypeQualifiedName;
    }

    /// <summary>
    /// Returns the command to perform this action for the specified target object.
    /// </summary>
    /// <param name="targetObject">
    /// The target object for the action. 
    /// </param>
    /// <param name="sender">The sender of the action.</param>
    /// <param name="context">
    /// The context in which the setting is applied. May be required for further
    /// execution of the command. 
    /// </param>
    /// <returns>
    /// A command object that can be executed to perform the action.
    /// </returns>
    /// <exception>System.ArgumentNullException</exception>
    public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
    {
      ExceptionHelper.ThrowIfNull(targetObject, "targetObject");

      // Unlocking is expressed as a property write, so the resulting command is a
      // SetPropertiesAction command. The action takes this instance's ClientContext, while the
      // context argument goes to ToCommand.
      SetPropertiesAction action = new SetPropertiesAction(this.ClientContext, false);
      // Copied so the produced command keeps the custom description and the already-done error
      // handling of this action.
      action.CustomDescription = CustomDescription;
      action.IgnoreAlreadyDoneErrors = IgnoreAlreadyDoneErrors;

      // ADS_PROPERTY_UPDATE replaces any existing lockoutTime values with the single value given.
      AdsPropertyEntry accountLockEntry = new AdsPropertyEntry(
          "lockoutTime",
          ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
          ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
          new object[] { new AdsLargeInteger() });

      ((IADsPropertyList)action.PropertyList).PutPropertyItem(accountLockEntry);

      return action.ToCommand(targetObject, sender, context);
    }

    protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
    {
      if (targetObject == null)
      {
        throw new ArgumentNullException("targetObject");
      }

      if (operationTypes == null)
      {
        throw new ArgumentNullException("operationTypes");
      }

      operationTypes.Add("unlock account");
    }

    /// <summary>
    /// Checks if the command is operation of the specified type.
    /// </summary>
    /// <param name="targetObjectArg">The target object of the operation</param>
    /// <param name="typeArg">The operation type</param>
    /// <returns>True if the command is operation of the specified type; 
    /// otherwise, false.</returns>
    public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
    {
      // The target object is ignored; only the type string decides. The comparison is ordinal and
      // ignores case.
      if (string.Compare("unlock account", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The command returned here is discarded.
    /// </summary>
    protected override object ExecuteAction(IAdmTop targetObject)
    {
      // Converted to CommandRequest to build
      // correct audit event representation.
      this.ToCommand(targetObject, CommandSender.Service, this.ClientContext);

      // Always throws. Unlocking therefore happens only through the command built by ToCommand,
      // never by direct execution.
      throw new ComExceptionBuilder(ComHresult.FromWin32(8240), null).CreateException();
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
    {
      ExceptionHelper.ThrowIfNull(context, "context");

      string primaryItemStr;
      // Object-type format uses one generic text. Otherwise the text depends on whether the target
      // is the requester's own account.
      if (!context.ObjTypeFormat)
      {
        if (context.IsTargetObjectOwnAccount)
        {
          primaryItemStr = ActionNameTemplates.UnlockOwnAccountCapitalized;
        }
        else
        {
          primaryItemStr = string.Format(
             CultureInfo.CurrentCulture,
             ActionNameTemplates.UnlockAccountOfPresentSpecificCapitalized,
             context.GetTargetObjectDisplayName());
        }
      }
      else
      {
        primaryItemStr = ActionNameTemplates.UnlockAccountPresentSpecificCapitalized;
      }

      context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
    }
  }
}

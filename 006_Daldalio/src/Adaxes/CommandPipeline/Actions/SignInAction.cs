using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
  /// <summary>
  /// Represents management operation "Sign In".
  /// </summary>
  public class SignInAction : ActionBase, IAdmSignInAction
  {
    /// <summary>
    /// Current version of serialized representation.
    /// </summary>
    private const string currentVersion = "1.0";

    /// <summary>
    /// Name of the XSD type for serialized representation.
    /// </summary>
    private const string xsdType = "SignInAction";

    /// <summary>
    /// Name of serialized attribute "clientHost".
    /// </summary>
    private const string attrNameClientHost = "clientHost";

    /// <summary>
    /// Name of serialized attribute "username".
    /// </summary>
    private const string attrNameUsername = "username";

    /// <summary>
    /// Name of serialized tag "exception".
    /// </summary>
    private const string tagException = "exception";

    /// <summary>
    /// Internal storage for the <see cref="ClientHost"/> property.
    /// </summary>
    private string clientHost;

    /// <summary>
    /// Internal storage for the <see cref="Exception"/> property.
    /// </summary>
    private Exception exception;

    /// <summary>
    /// Internal storage for the <see cref="Username"/> property.
    /// </summary>
    private string username;

    /// <summary>
    /// Initializes a new instance of the <see cref="SignInAction"/> class.
    /// </summary>
    public SignInAction() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SignInAction"/> class.
    /// </summary>
    /// <param name="clientContext"> 
    /// The context in which this action was initiated. May be required for further
    /// execution of the command. 
    /// </param>
    /// <param name="pipelined">Indicates that command may need to write output to stream.</param>
    public SignInAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="SignInAction"/> class.
    /// </summary>
    /// <param name="exception">
    /// <see cref="Exception"/> that occurred for sign in approach of the target object.
    /// </param>
    /// <param name="clientContext"> 
    /// The context in which this action was initiated. May be required for further
    /// execution of the command. 
    /// </param>
    /// <param name="pipelined">Indicates that command may need to write output to stream.</param>
    public SignInAction(Exception exception, ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
    {
      // ExecuteAction rethrows this exception, and WriteXml stores it as a base64 child element so
      // it survives a round trip.
      this.exception = exception;
    }

    /// <summary>
    /// Gets or sets the host name or IP address of the client that initiated sign in.
    /// </summary>
    public string ClientHost
    {
      get { return this.clientHost; }
      set { this.clientHost = value; }
    }

    /// <summary>
    /// Gets or sets the name of the user to sign in under.
    /// </summary>
    public string Username
    {
      get { return this.username; }
      set { this.username = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the command holds an exception.
    /// </summary>
    public bool HasException
    {
      // True only when an exception was passed to the constructor or read back from the
      // "exception" element.
      get { return this.exception != null; }
    }

    /// <summary>
    /// Gets the type of the command result of
    /// <see cref="ICommand.ExecuteAndAnswerAsXml"/> method.
    /// </summary>
    protected override XmlQualifiedName XsdTypeQualifiedName
    {
      get
      {
        return new XmlQualifiedName(xsdType, "http://daldalio.com/adaxes");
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
    /// Checks if the command is operation of the specified type.
    /// </summary>
    /// <param name="targetObjectArg">The target object of the operation</param>
    /// <param name="typeArg">The operation type</param>
    /// <returns>True if the command is operation of the specified type; 
    /// otherwise, false.</returns>
    public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
    {
      // "sign in" matches any target object. The comparison is ordinal and ignores case.
      if (StringComparer.OrdinalIgnoreCase.Equals("sign in", typeArg))
      {
        return true;
      }

      // "sign in to webui" matches only for web interface and common sign-in configuration
      // targets. This must stay in step with BuildOperationTypes.
      if ((targetObjectArg is IAdmWebInterfaceConfiguration
           || targetObjectArg is IAdmCommonSignInConfiguration) &&
           StringComparer.OrdinalIgnoreCase.Equals("sign in to webui", typeArg))
      {
        return true;
      }

      return false;
    }

    ////////////////// XML Serialization/Deserialization/Comparison Helpers ////////////////
    #region Serialization Support
    /////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Handles reading of an xml attribute.
    /// </summary>
    /// <param name="reader">
    /// An <see cref="XmlReader"/> positioned on one of a element's attributes.
    /// </param>
    /// <param name="state">
    /// A caller-specified context-dependent object, used in situations of uppper-level
    /// xml reading (such as iteration through collections).
    /// </param>
    protected override void ReadXmlAttributes(XmlReader reader, object state)
    {
      base.ReadXmlAttributes(reader, state);

      // Safe read is used to be able to read elements from version before
      // reading was implemented.
      this.clientHost = XmlSerializationHelper.ReadStringAttribute(reader, attrNameClientHost, null, false);
      // A missing attribute leaves the field null. The display code then falls back to
      // Strings.NotAvailable for the host and to the template without a username.
      this.username = XmlSerializationHelper.ReadStringAttribute(reader, attrNameUsername, null, false);
    }

    /// <summary>
    /// Handles reading of an xml sub-element.
    /// </summary>
    /// <param name="reader">
    /// An <see cref="XmlReader"/> positioned on one of a element's sub-elements.
    /// </param>
    /// <param name="state">
    /// A caller-specified context-dependent object, used in situations of uppper-level
    /// xml reading (such as iteration through collections).
    /// </param>
    /// <returns>
    /// True if the sub-element was read; otherwise, false.
    /// </returns>
    /// <remarks>
    /// Some later versions of the action may contain additional data tagged with 
    /// sub-elements. In orrder to correctly deserialize such actions, reading of 
    /// unrecognized xml elements should not be treated as an error. 
    /// </remarks>
    protected override bool ReadXmlSubElement(XmlReader reader, object state)
    {
      if (base.ReadXmlSubElement(reader, state))
      {
        return true;
      }

      // This is checked only after the base class declines the element. Unknown elements fall
      // through to false.
      if (reader.IsStartElement(tagException, "http://daldalio.com/adaxes"))
      {
        // Moves past the start tag so the helper reads the element's base64 content.
        reader.ReadStartElement();
        // Throws InvalidCastException if the payload deserializes to something other than an
        // Exception.
        this.exception = (Exception)XmlSerializationHelper.ReadSerializedObjectAsBase64(reader);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Generates an XML representation of this object.
    /// </summary>
    /// <param name="writer">The <see cref="XmlWriter"/> stream 
    /// to which you want to serialize.</param>
    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");

      // Empty values are not written, so an empty string comes back as null after a round trip.
      // For example, an empty host is shown as empty before serialization and as
      // Strings.NotAvailable after it.
      if (!string.IsNullOrEmpty(this.clientHost))
      {
        writer.WriteAttributeString(attrNameClientHost, null /* ns*/, this.clientHost);
      }

      if (!string.IsNullOrEmpty(this.username))
      {
        writer.WriteAttributeString(attrNameUsername, null /* ns*/, this.username);
      }

      // XmlWriter accepts attributes only before element content. Own attributes therefore go
      // ahead of base.WriteXml, and the exception element goes after it.
      base.WriteXml(writer);

      if (this.exception != null)
      {
        // Uses the same name and namespace that ReadXmlSubElement checks for.
        writer.WriteStartElement(tagException, "http://daldalio.com/adaxes");
        XmlSerializationHelper.WriteSerializedObjectAsBase64(writer, this.exception);
        writer.WriteEndElement();
      }
    }
    #endregion Serialization Support

    #region Action Execution
    /// <summary>
    /// Must produce the same types that IsOperationOfType accepts: "sign in" always, plus "sign in
    /// to webui" for configuration targets.
    /// </summary>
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

      operationTypes.Add("sign in");

      if (targetObject is IAdmWebInterfaceConfiguration
          || targetObject is IAdmCommonSignInConfiguration)
      {
        operationTypes.Add("sign in to webui");
      }
    }

    protected override object ExecuteAction(IAdmTop targetObject)
    {
      // With no stored exception the action does nothing and returns null. With one, the action
      // fails with the recorded error.
      if (this.exception != null)
      {
        throw this.exception;
      }
      return null;
    }
    #endregion Action Execution

    #region Action Display Data
    protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
    {
      ExceptionHelper.ThrowIfNull(context, "context");

      string targetObjName = this.GetTargetObjectName(context);

      // Both null and empty usernames select the template without a username.
      if (string.IsNullOrEmpty(this.username))
      {
        // No username is specified in the request.
        context.ResultBuilder.SetPrimaryItem(
          string.Format(
            CultureInfo.CurrentCulture,
            ActionNameTemplates.SignInPresentCapitalizedTemplate,
            targetObjName,
            context.Formatter.EnclosePropertyValue(this.clientHost ?? Strings.NotAvailable)),
          null);
      }
      else
      {
        context.ResultBuilder.SetPrimaryItem(
          string.Format(
            CultureInfo.CurrentCulture,
            ActionNameTemplates.SignInAttemptPresentCapitalizedTemplate,
            targetObjName,
            context.Formatter.EnclosePropertyValue(this.username),
            context.Formatter.EnclosePropertyValue(this.clientHost ?? Strings.NotAvailable)),
          null);
      }
    }

    private string GetTargetObjectName(BuildDisplayDataContext context)
    {
      // Object-type format uses the generic display name and skips all special cases below.
      if (context.ObjTypeFormat)
      {
        return context.GetTargetObjectDisplayName();
      }

      Adsi.IAdmObject targetObject = context.TargetObject;
      // Order matters: type checks run before the DN leaf name checks. A configuration object
      // whose leaf happens to match a name below is still shown as a web interface.
      if (targetObject is IAdmWebInterfaceConfiguration
          || targetObject is IAdmCommonSignInConfiguration)
      {
        var name = context.Formatter.EncloseObjectName(
          WebInterfaceCommonConfigHelper.BuildDisplayName(context.TargetObject));

        return string.Format(
          CultureInfo.CurrentCulture,
          ActionNameTemplates.WebInterfaceTemplate,
          name);
      }

      if (context.TargetObject is IAdmRestApiConfiguration)
      {
        return context.Formatter.EncloseObjectName(ActionNameTemplates.RestApiApplication);
      }

      // Known leaf names map to localized names. The match is ordinal and ignores case.
      if (
        string.Equals(
          context.TargetObject.ObjectInfo.DN.Leaf.Value,
          "Web Interface Configurator",
          StringComparison.OrdinalIgnoreCase))
      {
        return context.Formatter.EncloseObjectName(ActionNameTemplates.WebInterfaceConfigurator);
      }

      if (
        string.Equals(
          context.TargetObject.ObjectInfo.DN.Leaf.Value,
          "Admc",
          StringComparison.OrdinalIgnoreCase))
      {
        return context.Formatter.EncloseObjectName(ActionNameTemplates.Admc);
      }

      // Any other target is shown by its raw DN leaf value.
      return context.Formatter.EncloseObjectName(context.TargetObject.ObjectInfo.DN.Leaf.Value);
    }
    #endregion Action Display Data
  }
}

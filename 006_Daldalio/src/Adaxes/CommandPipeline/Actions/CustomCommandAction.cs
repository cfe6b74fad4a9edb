/*
 * Stores a reference to a custom command as a GUID, together with optional argument values, and
 * builds a readable description of running that command on a target object. The GUID and arguments
 * are saved in two forms: an XML element, with the GUID as an attribute and a nested arguments
 * element, and directory attributes, with the GUID and a standalone arguments XML string. The
 * display name is looked up lazily from the GUID and cached. Display data also looks up the
 * command to label each argument value and to report directory objects passed as parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
  [DirectorySerializable]
  [ComVisible(true)]
  [XmlSchemaProvider("GetSchema")]
  public class CustomCommandAction : ActionBase, IAdmCustomCommandAction, IAdmAction
  {
    public CustomCommandAction() 
    {
    }

    public CustomCommandAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined) 
    {
    }

    public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
    {
      // The target object is ignored, and the comparison is ordinal and case-insensitive, so
      // "Custom Command" also matches the one type that BuildOperationTypes reports.
      return string.Compare("custom command", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
    }

    public string CustomCommandId
    {
      // The "B" format gives the braced GUID form. The setter accepts any format the Guid
      // constructor parses and throws on malformed text.
      get { return commandId.ToString("B"); }
      set { commandId = new Guid(value); }
    }

    public string CustomCommandName
    {
      get
      {
        // A resolved name is cached in commandName. A failed lookup leaves it empty, so the lookup
        // runs again on the next get.
        if (string.IsNullOrEmpty(commandName))
        {
          commandName = GetCustomCommandName();
        }
        // Falls back to the braced GUID string, so this getter never returns null or an empty
        // string.
        if (string.IsNullOrEmpty(commandName))
        {
          return commandId.ToString("B");
        }
        return commandName;
      }
      set { commandName = value; }
    }

    public IAdmCustomCommandArguments Arguments
    {
      get { return args; }
      set
      {
        // Both GUIDs are parsed before comparing, so differences in case or braces don't matter.
        // The comparison uses the current CustomCommandId, so set the ID before assigning
        // arguments. Null clears the arguments without any check.
        if (value != null)
        {
          Guid commandGuid = new Guid(value.CustomCommandId);
          Guid thisCommandGuid = new Guid(CustomCommandId);
          if (commandGuid != thisCommandGuid)
          {
            throw new ArgumentException(Strings.ErrorArgumentsMeantForAnotherCommand);
          }
        }
        args = value;
      }
    }

    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }
      // The GUID attribute is written before base.WriteXml because XmlWriter only accepts
      // attributes before an element gets child content. The arguments element is appended last.
      XmlSerializationHelper.WriteGuidAttribute(writer, attrId, null, CustomCommandGuid);
      base.WriteXml(writer);
      if (args != null)
      {
        writer.WriteStartElement(tagArguments, XmlSerializationHelper.AdaxesNamespace);
        // Arguments are held through an interface. Only implementations that are also
        // IXmlSerializable can be written; any other kind throws here.
        IXmlSerializable serializable = args as IXmlSerializable;
        if (serializable == null)
        {
          throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
            Resources.Strings.ErrorCantCastCommandArgumentsTemplate, typeof(IXmlSerializable)));
        }
        serializable.WriteXml(writer);
        writer.WriteEndElement();
      }
    }

    public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
    {
      if (schemas == null)
      {
        throw new ArgumentNullException("schemas");
      }
      schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
      // This is the type name that the XmlSchemaProvider attribute on the class resolves through
      // this method.
      return xsdTypeQualifiedName;
    }

    protected override void ReadXmlPrepare(out object state)
    {
      base.ReadXmlPrepare(out state);
      // Clears any cached name so that, after reading, the getter resolves the name again from the
      // newly read GUID.
      CustomCommandName = string.Empty;
    }

    protected override void ReadXmlAttributes(XmlReader reader, object state)
    {
      base.ReadXmlAttributes(reader, state);
      CustomCommandGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrId, null, true);
    }

    protected override bool ReadXmlSubElement(XmlReader reader, object state)
    {
      // Base elements are tried first. Returning false leaves an unknown element to the caller.
      if (base.ReadXmlSubElement(reader, state))
      {
        return true;
      }
      if (reader.IsStartElement(tagArguments, XmlSerializationHelper.AdaxesNamespace))
      {
        // Arguments are always read into the concrete AdmCustomCommandArguments and assigned to
        // the field directly, so the GUID match done by the Arguments setter is skipped.
        AdmCustomCommandArguments parameterValues = new AdmCustomCommandArguments();
        parameterValues.ReadXml(reader);
        args = parameterValues;
        return true;
      }
      return false;
    }

    protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
    {
      if (operationTypes == null)
      {
        throw new ArgumentNullException("operationTypes");
      }
      operationTypes.Add("custom command");
    }

    protected override object ExecuteAction(IAdmTop targetObject)
    {
      if (targetObject == null)
      {
        throw new ArgumentNullException("targetObject");
      }
      return null;
    }

    protected override void ResolveContainedValueReferences(IAdmTop targetObject,
      IPropertyValueRetriever customRetriever, List<string> warnings)
    {
      if (targetObject == null)
      {
        throw new ArgumentNullException("targetObject");
      }
      if (warnings == null)
      {
        throw new ArgumentNullException("warnings");
      }
      // Base references are resolved first. Problems with the arguments are reported as warnings
      // rather than thrown, and arguments that aren't an IValueReferenceHolder add one warning and
      // stop.
      base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);
      if (args != null)
      {
        IValueReferenceHolder holder = args as IValueReferenceHolder;
        if (holder == null)
        {
          string warning = string.Format(CultureInfo.CurrentCulture,
            Resources.Strings.ErrorCantCastCommandArgumentsTemplate, typeof(IValueReferenceHolder));
          warnings.Add(warning);
          return;
        }
        string[] nestedWarnings;
        holder.ResolveContainedValueReferences(targetObject, customRetriever, out nestedWarnings);
        if (nestedWarnings != null)
        {
          warnings.AddRange(nestedWarnings);
        }
      }
    }

    protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
    {
      ExceptionHelper.ThrowIfNull(context, "context");
      string commandName = !string.IsNullOrEmpty(CustomCommandName)
        ? CustomCommandName
        : Strings.NotAvailable;
      string targetName = context.GetTargetObjectDisplayName();
      string formatString = ActionNameTemplates.RunCustomCommandPresentCapitalized;
      string itemName = string.Format(
        CultureInfo.CurrentCulture,
        formatString,
        context.Formatter.EncloseObjectName(commandName),
        targetName);

      using (AdmCustomCommandArgumentsFormatter argumentsFormatter =
             new AdmCustomCommandArgumentsFormatter(context.IsXmlFormat, context.ObjectNamesInShortFormat))
      {
        // If the command can't be found, or has no parameters, or no arguments are set, the label
        // is used without a parameter list.
        AdmSearchResult commandResult = CustomCommandQueries.FindCommandById(CustomCommandId, false);
        if (commandResult == null)
        {
          context.ResultBuilder.SetPrimaryItem(itemName, null);
          return;
        }

        IAdmCustomCommand command =
          (IAdmCustomCommand)AdmObjectBinder.BindToObject(commandResult, null, false);
        IAdmParameter[] parameters = command?.Parameters;

        if (args == null || parameters == null || parameters.Length == 0)
        {
          context.ResultBuilder.SetPrimaryItem(itemName, null);
          return;
        }

        StringBuilder parametersBuilder = new StringBuilder();

        for (int i = 0; i < parameters.Length; i++)
        {
          IAdmParameter parameter = parameters[i];
          // Directory-object parameters also add their referenced objects to the result, but only
          // when the context asks for related objects.
          if (parameter.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT)
          {
            if (context.RelatedObjectShouldBeAdded)
            {
              AddRelatedObjects(context, parameter);
            }
          }

          string[] parameterValues = argumentsFormatter.FormatParamValues(parameter, args);

          // Builds "Name: v1, v2" for each parameter and joins parameters with the same ", ". For
          // example, Dept=[Sales] and Managers=[A, B] give "Dept: Sales, Managers: A, B".
          parametersBuilder.Append(context.Formatter.EnclosePropertyName(parameter.DisplayName));
          parametersBuilder.Append(": ");

          for (int j = 0; j < parameterValues.Length; j++)
          {
            string value = parameterValues[j];
            parametersBuilder.Append(value);
            if (j < parameterValues.Length - 1)
            {
              parametersBuilder.Append(", ");
            }
          }
          if (i < parameters.Length - 1)
          {
            parametersBuilder.Append(", ");
          }
        }

        // For example, a label L with the list above becomes "L (Dept: Sales, Managers: A, B)".
        itemName = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", itemName, parametersBuilder.ToString());
        context.ResultBuilder.SetPrimaryItem(itemName, null);
      }
    }

    /// <summary>
    /// This is the directory-serialized form of the GUID. Reading XML also sets it, which bypasses
    /// the string parsing in CustomCommandId.
    /// </summary>
    [DirectorySerializableMember("adm-CustomCommandID")]
    protected Guid CustomCommandGuid
    {
      get { return commandId; }
      set { commandId = value; }
    }

    /// <summary>
    /// The directory stores the arguments as one UTF-8 XML string whose root is an unqualified
    /// customCommandArguments element wrapping the arguments' own XML. Null means no arguments.
    /// </summary>
    [DirectorySerializableMember("adm-CustomCommandArguments")]
    internal string ArgumentsXml
    {
      get
      {
        if (args == null)
        {
          return null;
        }
        using (MemoryStream stream = new MemoryStream())
        {
          // No indentation, with line breaks entitized, keeps the value a single line. Character
          // checking is off, so the writer doesn't reject characters that are invalid in XML.
          XmlWriterSettings settings = new XmlWriterSettings
          {
            Encoding = Encoding.UTF8,
            Indent = false,
            CheckCharacters = false,
            NewLineHandling = NewLineHandling.Entitize
          };

          byte[] xmlDataBytes;
          using (XmlWriter writer = XmlWriter.Create(stream, settings))
          {
            writer.WriteStartElement(tagArguments);

            IXmlSerializable serializable = args as IXmlSerializable;
            if (serializable == null)
            {
              throw new InvalidCastException(string.Format(
                CultureInfo.CurrentCulture,
                Resources.Strings.ErrorCantCastCommandArgumentsTemplate,
                typeof(IXmlSerializable)));
            }
            serializable.WriteXml(writer);

            writer.WriteEndElement();
          }

          // The writer has been disposed by now, which flushes its buffered output into the stream
          // before the bytes are taken.
          xmlDataBytes = stream.ToArray();
          return Encoding.UTF8.GetString(xmlDataBytes);
        }
      }
      set
      {
        // A null or empty stored value clears the arguments.
        if (string.IsNullOrEmpty(value))
        {
          args = null;
          return;
        }
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
        {
          XmlReaderSettings settings = new XmlReaderSettings
          {
            ValidationType = ValidationType.None,
            IgnoreComments = true,
            CheckCharacters = false
          };

          using (XmlReader reader = XmlReader.Create(stream, settings))
          {
            if (!reader.IsEmptyElement)
            {
              string tagName = reader.LocalName;
              string tagNamespace = reader.NamespaceURI;

              // Walks the nodes in document order. Each customCommandArguments element, matched by
              // local name in any namespace, is parsed into new arguments, so the last one wins.
              // The loop ends at the end tag whose name and namespace match those captured before
              // it, or when input runs out. Like ReadXmlSubElement, this bypasses the GUID check.
              do
              {
                if ((reader.NodeType == XmlNodeType.Element) &&
                    (reader.LocalName == tagArguments))
                {
                  AdmCustomCommandArguments parameterValues = new AdmCustomCommandArguments();
                  parameterValues.ReadXml(reader);
                  args = parameterValues;
                }
                else if ((reader.NodeType == XmlNodeType.EndElement) &&
                         (reader.LocalName == tagName) &&
                         (reader.NamespaceURI == tagNamespace))
                {
                  return;
                }
              } while (reader.Read());
            }
          }
        }
      }
    }

    protected override XmlQualifiedName XsdTypeQualifiedName
    {
      get { return xsdTypeQualifiedName; }
    }

    protected override string CurrentVersion
    {
      get { return currentVersion; }
    }

    /// <summary>
    /// Searches for the command by GUID. An InvalidOperationException yields the GUID string, and
    /// any other failure yields an empty string. A found command is named by its path relative to
    /// the CustomCommands container.
    /// </summary>
    private string GetCustomCommandName()
    {
      AdmSearchResult commandResult;
      try
      {
        commandResult = CustomCommandQueries.FindCommandById(CustomCommandId, true);
      }
      catch (InvalidOperationException)
      {
        return CustomCommandId;
      }
      catch (Exception)
      {
        return string.Empty;
      }

      try
      {
        AdsPath containerPath = Backend.BackendInfo.GetContainerPath("CustomCommands");
        return DisplayNameBuilder.GetConfigObjectName(new DN(commandResult.AdsPath.DN), new DN(containerPath.DN));
      }
      catch (Exception)
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Turns the parameter's value into directory object keys via their DNs and attaches them under
    /// the parameter's display name. Any exception is caught, so building the display text always
    /// continues.
    /// </summary>
    private void AddRelatedObjects(BuildDisplayDataContext context, IAdmParameter parameter)
    {
      try
      {
        object[] values = AdmParameterDirectoryObject.GetADObjectArray(((IAdmArguments)args).GetParameterValueAsIs(parameter.Name));
        if ((values != null) && (values.Length > 0))
        {
          List<DirectoryObjectKey> objectKeys = new List<DirectoryObjectKey>();
          for (int i = 0; i < values.Length; i++)
          {
            string objectDn = AdmParameterDirectoryObject.GetObjectDN(values[i]);
            objectKeys.Add(DirectoryObjectKey.Parse(objectDn));
          }
          if (objectKeys.Count > 0)
          {
            context.ResultBuilder.AddRelatedObjects(objectKeys.ToArray(), parameter.DisplayName);
          }
        }
      }
      catch (Exception) {}
    }

    private const string currentVersion = "1.0";
    private const string attrId = "customCommandID";

    /// <summary>
    /// The same element name is used in both saved forms: namespaced in WriteXml and unqualified in
    /// ArgumentsXml.
    /// </summary>
    private const string tagArguments = "customCommandArguments";
    private const string xsdType = "CustomCommandAction";
    private static readonly XmlQualifiedName xsdTypeQualifiedName =
      new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);

    private Guid commandId;
    /// <summary>
    /// Cached display name; null or empty means it is not yet resolved.
    /// </summary>
    private string commandName;

    /// <summary>
    /// Null means no arguments are set.
    /// </summary>
    private IAdmCustomCommandArguments args;
  }
}

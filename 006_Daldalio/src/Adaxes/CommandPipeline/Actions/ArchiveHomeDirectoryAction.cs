/*
 * Archives a user's home directory into a file whose path and compression level are configured on
 * the action. Before execution, the path can contain value references. These are resolved against
 * the target object through a retriever that consults a caller-supplied retriever alongside the
 * object's own properties. Each substituted value passes through a formatter that replaces
 * characters invalid in file names with underscores. The resolved text overwrites the stored path,
 * which ExecuteAction then hands to IAdmUser3.ArchiveHomeDirectory together with the level. Both
 * settings persist as XML attributes and as directory properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Reports.Overviews;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Serialization;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

[DirectorySerializable]
[ComVisible(true)]
[XmlSchemaProvider("GetSchema")]
public class ArchiveHomeDirectoryAction : ActionBase, IAdmArchiveHomeDirectoryAction, IAdmAction
{
	/// <summary>
	/// Feeds property values into value-reference resolution for the archive path, reading from the
	/// target object and, when given, also from the caller's retriever.
	/// </summary>
	private class ResolveArchiveFolderValueRetriever : PropertyValueRetriever
	{
		private readonly IPropertyValueRetriever nestedRetriever;

		public ResolveArchiveFolderValueRetriever(IAdmObject admObject, IPropertyValueRetriever customRetriever)
		{
			AdmObjectPropertyValueRetriever retriever = new AdmObjectPropertyValueRetriever(admObject);
			// With no custom retriever, only the target object's own properties are consulted.
			if (customRetriever == null)
			{
				nestedRetriever = retriever;
				return;
			}
			// The custom retriever is passed first and the object's retriever second into the
			// composite.
			nestedRetriever = new CompositePropertyValueRetriever(customRetriever, retriever);
		}

		public override object[] GetPropertyValues(string propertyName)
		{
			return nestedRetriever.GetPropertyValues(propertyName);
		}
	}

	/// <summary>
	/// Makes each resolved property value usable as a file-name fragment: every character listed by
	/// Path.GetInvalidFileNameChars becomes '_', so a value "Smith/John" is inserted as
	/// "Smith_John".
	/// </summary>
	private class ResolveArchiveFolderValueFormatter : Utils.ValueReferences.PropertyValueFormatter
	{
		public override string ConvertToString(string propertyName, object val, IPropertySyntaxDetector syntaxDetector)
		{
			string str = base.ConvertToString(propertyName, val, syntaxDetector);
			// Null or empty formatted values are returned unchanged without building a new string.
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}
			HashSet<char> illegalChars = new HashSet<char>(Path.GetInvalidFileNameChars());
			StringBuilder result = new StringBuilder(str.Length);
			string text = str;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				char c = (illegalChars.Contains(ch) ? '_' : ch);
				result.Append(c);
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Starts at 9, the same value as compressionLevelDefaultValue and the DefaultValue on the
	/// CompressionLevel serialization attribute.
	/// </summary>
	private int compressionLevel = 9;

	/// <summary>
	/// Holds either the configured path text with value references or, after
	/// ResolveContainedValueReferences, the resolved path.
	/// </summary>
	private string archiveFilePath;

	private const int compressionLevelDefaultValue = 9;

	private const string currentVersion = "1.0";

	private const string attrArchiveFilePath = "archiveFilePath";

	private const string attrCompressionLevel = "compressionLevel";

	private const string xsdType = "ArchiveHomeDirectoryAction";

	private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("ArchiveHomeDirectoryAction", "http://daldalio.com/adaxes");

	[DirectorySerializableMember("adm-ArchiveFilePath")]
	public string ArchiveFilePath
	{
		get
		{
			return archiveFilePath;
		}
		set
		{
			archiveFilePath = value;
		}
	}

	[DirectorySerializableMember("adm-ArchiveCompressionLevel", DefaultValue = 9)]
	public int CompressionLevel
	{
		get
		{
			return compressionLevel;
		}
		set
		{
			// The field is assigned only after the helper returns, so a value it rejects never
			// reaches compressionLevel.
			AdmUserHelper.ValidateArchiveCompressionLevel(value, "value");
			compressionLevel = value;
		}
	}

	protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

	protected override string CurrentVersion => "1.0";

	public ArchiveHomeDirectoryAction()
	{
	}

	public ArchiveHomeDirectoryAction(ClientContext clientContext, bool pipelined)
		: base(clientContext, pipelined)
	{
	}

	public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
	{
		// Case-insensitive ordinal match, so "Archive Home Directory" also matches; the target
		// object is not inspected.
		if (string.Compare("archive home directory", typeArg, StringComparison.OrdinalIgnoreCase) == 0)
		{
			return true;
		}
		return false;
	}

	public override void WriteXml(XmlWriter writer)
	{
		if (writer == null)
		{
			throw new ArgumentNullException("writer");
		}
		// These attribute names must stay in step with ReadXmlAttributes, which requires both.
		writer.WriteAttributeString("archiveFilePath", null, archiveFilePath);
		XmlSerializationHelper.WriteIntAttribute(writer, "compressionLevel", null, compressionLevel);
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
		// Both attributes are read with throwIfNotFound true, so XML missing either one fails to
		// load.
		archiveFilePath = XmlSerializationHelper.ReadStringAttribute(reader, "archiveFilePath", null, throwIfNotFound: true);
		compressionLevel = XmlSerializationHelper.ReadIntAttribute(reader, "compressionLevel", null, throwIfNotFound: true);
	}

	protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
	{
		if (operationTypes == null)
		{
			throw new ArgumentNullException("operationTypes");
		}
		operationTypes.Add("archive home directory");
	}

	/// <summary>
	/// Validates the target, requires it to be an IAdmUser3 and delegates the archiving to it;
	/// there is no result object.
	/// </summary>
	protected override object ExecuteAction(IAdmTop targetObject)
	{
		if (targetObject == null)
		{
			throw new ArgumentNullException("targetObject");
		}
		CheckTargetObject(targetObject, true);
		// Any target that is not an IAdmUser3 raises InvalidCastException with a message naming
		// the required interface.
		if (!(targetObject is IAdmUser3 user))
		{
			throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmUser3)));
		}
		// Uses the property values as they stand, so if references were resolved earlier the
		// substituted path is what gets archived to.
		user.ArchiveHomeDirectory(ArchiveFilePath, CompressionLevel);
		return null;
	}

	/// <summary>
	/// Replaces the value references in the archive path with values from the target object,
	/// appending any problems to warnings instead of throwing.
	/// </summary>
	protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
	{
		if (targetObject == null)
		{
			throw new ArgumentNullException("targetObject");
		}
		if (warnings == null)
		{
			throw new ArgumentNullException("warnings");
		}
		base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);
		// A null or empty path skips resolution and adds no warnings.
		if (!string.IsNullOrEmpty(ArchiveFilePath))
		{
			// The three templates cover one invalid reference, several invalid references, and a
			// path that is empty once references are resolved.
			ValueReferencesHelper valueReferencesHelper = new ValueReferencesHelper(AdsiStrings.ErrorInvalidReferenceInArchiveFileTemplate, AdsiStrings.ErrorInvalidReferencesInArchiveFileTemplate, AdsiStrings.ErrorEmptyArchiveFileAfterResolvingReferencesTemplate);
			// A direct cast, so a target that is not also an IAdmObject raises
			// InvalidCastException here.
			IAdmObject obj = (IAdmObject)targetObject;
			IPropertyAliasResolver alias = PropertyListAliasResolver.Create(obj);
			IPropertyValueRetriever targetRetriever = new ResolveArchiveFolderValueRetriever(obj, customRetriever);
			ServiceSchemaPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);
			ResolveValueReferenceContext resolveContext = new ResolveValueReferenceContext(alias, targetRetriever, syntaxDetector)
			{
				ValueFormatter = new ResolveArchiveFolderValueFormatter()
			};
			// Overwrites the stored path, so the reference text is lost and a second call works on
			// the already resolved path.
			archiveFilePath = valueReferencesHelper.ResolveValueReference(ArchiveFilePath, resolveContext);
			// Warnings are collected and passed on; the resolved path is kept even when some
			// references failed.
			if (valueReferencesHelper.Warnings.Length != 0)
			{
				warnings.AddRange(valueReferencesHelper.Warnings);
			}
		}
	}

	/// <summary>
	/// Picks one of three wordings: user-type format, the caller's own account, or a named target
	/// object, in that order of precedence.
	/// </summary>
	protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
	{
		ExceptionHelper.ThrowIfNull(context, "context");
		if (context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
		{
			context.ResultBuilder.SetPrimaryItem(string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ArchiveHomeDirectoryTheUserCapitalizedTemplate, context.Formatter.EnclosePropertyValue(archiveFilePath)), null);
		}
		else if (context.IsTargetObjectOwnAccount)
		{
			context.ResultBuilder.SetPrimaryItem(string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ArchiveOwnHomeDirectoryCapitalizedTemplate, context.Formatter.EnclosePropertyValue(archiveFilePath)), null);
		}
		else
		{
			string strTemplate2;
			// ObjTypeFormat chooses the present-tense specific template; otherwise the
			// target-object-defined template is used, both taking the display name and path.
			if (context.ObjTypeFormat)
			{
				strTemplate2 = ActionNameTemplates.ArchiveHomeDirectoryPresentSpecificCapitalizedTemplate;
			}
			else
			{
				strTemplate2 = ActionNameTemplates.ArchiveHomeDirectoryTargetObjectDefinedTemplate;
			}
			context.ResultBuilder.SetPrimaryItem(string.Format(CultureInfo.CurrentCulture, strTemplate2, context.GetTargetObjectDisplayName(), context.Formatter.EnclosePropertyValue(archiveFilePath)), null);
		}
	}
}

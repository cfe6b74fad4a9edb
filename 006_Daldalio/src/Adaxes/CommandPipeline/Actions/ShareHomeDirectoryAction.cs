using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents options of "Share Home Directory" operation. 
	/// </summary>
	[ComVisible(true)]
	[DirectorySerializable]
	[XmlSchemaProvider("GetSchema")]
	public class ShareHomeDirectoryAction : ActionBase, IAdmShareHomeDirectoryAction
	{
		/// <summary>
		/// Namespace of the XML elements. 
		/// </summary>
		private const string namespaceUri = "http://daldalio.example/adaxes";

		/// <summary>
		/// The type name comes from the element name constant and the namespace declared in this
		/// class.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(name, namespaceUri);

		/// <summary>
		/// The default user limit. 
		/// </summary>
		private const int defaultUserLimit = 10;

		/// <summary>
		/// The share name option. 
		/// </summary>
		private string shareName;

		/// <summary>
		/// The share comment option. 
		/// </summary>
		private string comment;

		/// <summary>
		/// The user limit option. 
		/// </summary>
		private int userLimit = defaultUserLimit;

		/// <summary>
		/// The permissions option. 
		/// </summary>
		private ADM_USERACCESSPERMISSION_ENUM userAccessPermissions;

		/// <summary>
		/// The permissions option for everyone. 
		/// </summary>
		private ADM_USERACCESSPERMISSION_ENUM everyoneAccessPermissions;

		/// <summary>
		/// Element name in XML. 
		/// </summary>
		private const string name = "ShareHomeDirectoryAction";

		/// <summary>
		/// Schema version. 
		/// </summary>
		private const string currentVersion = "1.0";

		/// <summary>
		/// User limit attribute in XML schema. 
		/// </summary>
		private const string attrUserLimit = "userLimit";

		/// <summary>
		/// The user access permissions attribute in the XML schema. 
		/// </summary>
		private const string attrUserAccessPermissions = "userAccessPermissions";

		/// <summary>
		/// The Everyone access permissions attribute in the XML schema. 
		/// </summary>
		private const string attrEveryoneAccessPermissions = "everyoneAccessPermissions";

		/// <summary>
		/// Share name tag in XML shema. 
		/// </summary>
		private const string tagShareName = "shareName";

		/// <summary>
		/// Comment tag in XML schema. 
		/// </summary>
		private const string tagComment = "comment";

		/// <summary>
		/// Initializes a new instance of the ShareHomeDirectoryAction class. 
		/// </summary>
		public ShareHomeDirectoryAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ShareHomeDirectoryAction class
		/// using the specified <paramref name="clientContext"/>. 
		/// </summary>
		/// <param name="clientContext">Context of the client. </param>
		/// <param name="pipelined">Indicates an action is pipelined. </param>
		public ShareHomeDirectoryAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#region IAdmShareHomeDirectoryAction Members
		/// <summary>
		/// Share name. 
		/// </summary>
		public string ShareName
		{
			get => shareName;
			set
			{
				// The setter validates the value; ShareNameAttr writes the same field without this
				// check, which lets deserialization and directory mapping load stored values.
				HomeDirectoryArgumentValidator.CheckShareNameArg(value, "value", true);
				shareName = value;
			}
		}
		/// <summary>
		/// Share comment. 
		/// </summary>
		[DirectorySerializableMember("adm-Comment")]
		public string Comment
		{
			get => comment;
			set => comment = value;
		}
		/// <summary>
		/// User limit. 
		/// </summary>
		public int UserLimit
		{
			get => userLimit;
			set
			{
				// This is validated like ShareName; UserLimitAttr writes the field without the
				// check.
				HomeDirectoryArgumentValidator.CheckUserLimitArg(value, "value");
				userLimit = value;
			}
		}
		/// <summary>
		/// The (owner) user access permissions. 
		/// </summary>
		[DirectorySerializableMember("adm-UserAccessPermissions")]
		public ADM_USERACCESSPERMISSION_ENUM UserAccessPermissions
		{
			get => userAccessPermissions;
			set => userAccessPermissions = value;
		}
		/// <summary>
		/// Everyone access permissions. 
		/// </summary>
		[DirectorySerializableMember("adm-EveryoneAccessPermissions")]
		public ADM_USERACCESSPERMISSION_ENUM EveryoneAccessPermissions
		{
			get => everyoneAccessPermissions;
			set => everyoneAccessPermissions = value;
		}
		#endregion
		#region IAdmAction Members
		/// <summary>
		/// Checks if this instance of action implements the "share home directory" operation. 
		/// </summary>
		/// <param name="targetObjectArg">Target object. Unused. </param>
		/// <param name="typeArg">The type of action. </param>
		/// <returns>True if action is instance of "share home directory" operation. </returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			return string.Compare("share home directory", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion
		#region IDirectoryXmlSerializable Members
		/// <summary>
		/// Writes the action state to XML. 
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Attributes have to be written before base.WriteXml and the child elements, because
			// an XmlWriter cannot add attributes once element content has started.
			XmlSerializationHelper.WriteIntAttribute(writer, attrUserLimit, null, UserLimit);
			XmlSerializationHelper.WriteIntAttribute(writer, attrUserAccessPermissions, null, (int)UserAccessPermissions);
			XmlSerializationHelper.WriteIntAttribute(writer, attrEveryoneAccessPermissions, null, (int)EveryoneAccessPermissions);
			base.WriteXml(writer);
			// A null or empty share name or comment is left out rather than written as an empty
			// element; on reading, a missing element leaves the value null.
			if (!string.IsNullOrEmpty(ShareName))
			{
				writer.WriteElementString(tagShareName, namespaceUri, ShareName);
			}
			if (!string.IsNullOrEmpty(Comment))
			{
				writer.WriteElementString(tagComment, namespaceUri, Comment);
			}
		}

		/// <summary>
		/// Provides schema for XmlSchemaProviderAttribute. 
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}
		#endregion
		#region ActionBase Members

		/// <summary>
		/// Do steps when deserialize method call. 
		/// </summary>
		/// <param name="state">Deserialization state. </param>
		protected override void ReadXmlPrepare(out object state)
		{
			base.ReadXmlPrepare(out state);
			// Optional elements are reset first, so a missing shareName or comment element reads
			// back as null rather than keeping an earlier value.
			ShareNameAttr = null;
			Comment = null;
		}

		/// <summary>
		/// Do deserialization of attributes. 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="state">Deserialization state. </param>
		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);
			// UserLimitAttr is used so the value is read without going through the UserLimit
			// validation.
			UserLimitAttr = XmlSerializationHelper.ReadIntAttribute(reader, attrUserLimit, null, true);
			int intValue = XmlSerializationHelper.ReadIntAttribute(reader, attrUserAccessPermissions, null, true);
			// The integer is checked against the enum's defined values before the cast, because a
			// cast alone accepts any integer.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_USERACCESSPERMISSION_ENUM), intValue);
			UserAccessPermissions = (ADM_USERACCESSPERMISSION_ENUM)intValue;
			intValue = XmlSerializationHelper.ReadIntAttribute(reader, attrEveryoneAccessPermissions, null, true);
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_USERACCESSPERMISSION_ENUM), intValue);
			EveryoneAccessPermissions = (ADM_USERACCESSPERMISSION_ENUM)intValue;
		}

		/// <summary>
		/// Do deserialization of element in case of element's tag reader
		/// is it's start. 
		/// </summary>
		/// <param name="reader">XML reader. </param>
		/// <param name="state">Deserialization state. </param>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}
			if (reader.IsStartElement(tagShareName, namespaceUri))
			{
				// For an empty element such as <shareName/>, the value stays null from
				// ReadXmlPrepare.
				if (!reader.IsEmptyElement)
				{
					// ShareNameAttr is used so the stored value is read without going through the
					// ShareName validation.
					ShareNameAttr = reader.ReadString();
				}
				return true;
			}
			if (reader.IsStartElement(tagComment, namespaceUri))
			{
				if (!reader.IsEmptyElement)
				{
					Comment = reader.ReadString();
				}
				return true;
			}
			return false;
		}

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
			var snhHelper = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInShareNameTemplate,
				Strings.ErrorInvalidReferencesInShareNameTemplate,
				Strings.ErrorEmptyShareNameAfterResolvingReferencesTemplate);
			// The fields are assigned directly, bypassing the ShareName validation, so resolved
			// values are stored as they come.
			this.shareName = snhHelper.ResolveValueReference(ShareName, targetObject, customRetriever);
			var schHelper = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInShareCommentTemplate,
				Strings.ErrorInvalidReferencesInShareCommentTemplate,
				Strings.ErrorEmptyShareCommentAfterResolvingReferencesTemplate);
			this.comment = schHelper.ResolveValueReference(Comment, targetObject, customRetriever);
			// Warnings from both helpers are collected and passed to the caller instead of being
			// thrown.
			if (snhHelper.Warnings.Length > 0)
			{
				warnings.AddRange(snhHelper.Warnings);
			}
			if (schHelper.Warnings.Length > 0)
			{
				warnings.AddRange(schHelper.Warnings);
			}
		}
		/// <summary>
		/// Returns XML schema type qualified name. 
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

		/// <summary>
		/// Returns current schema version. 
		/// </summary>
		protected override string CurrentVersion => currentVersion;

		#endregion

		#region Internal Properties
		/// <summary>
		/// The share name. 
		/// </summary>
		[DirectorySerializableMember("adm-ShareName")]
		internal string ShareNameAttr
		{
			get => shareName;
			set => shareName = value;
		}

		/// <summary>
		/// The user limit. 
		/// </summary>
		[DirectorySerializableMember("adm-UserLimit", DefaultValue = defaultUserLimit)]
		internal int UserLimitAttr
		{
			get => userLimit;
			set => userLimit = value;
		}

		#endregion

		#region ActionBase Members

		/// <summary>
		/// Fill operation types. 
		/// </summary>
		/// <param name="targetObject">Target object. </param>
		/// <param name="operationTypes">List. </param>
		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException("operationTypes");
			}
			operationTypes.Add("share home directory");
		}

		/// <summary>
		/// Executes the action. 
		/// </summary>
		/// <param name="targetObject">Target object. </param>
		/// <returns>Null to identify nothing is created by this action. </returns>
		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
			// With no share name, the action does nothing and returns null before the target is
			// checked or cast.
			if (string.IsNullOrEmpty(ShareName))
			{
				return null;
			}
			CheckTargetObject(targetObject, true);
			if (targetObject is not IAdmUser user)
			{
				throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmUser)));
			}
			user.ShareHomeDirectory(ShareName, Comment, UserLimit, EveryoneAccessPermissions, UserAccessPermissions);
			return null;
		}

		/// <summary>
		/// Construct the objects for the list command designed for diplsgin the summary of the operation. 
		/// </summary>
		/// <param name="context">
		/// An input and output object used when building the response object
		/// for the the list command.
		/// </param>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			string operationName;

			// Used only when ObjTypeFormat is set and the target is a user; otherwise wording
			// falls back to own account, then to the target's display name.
			bool isUser = context.ObjTypeFormat && context.IsTargetObjectOfType("user");
			if (!string.IsNullOrEmpty(ShareName))
			{
				if (isUser)
				{
					operationName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ShareHomeDirectoryTheUserAsCapitalized, context.Formatter.EnclosePropertyValue(ShareName));
				}
				else if (context.IsTargetObjectOwnAccount)
				{
					operationName = string.Format(
						CultureInfo.CurrentCulture,
						ActionNameTemplates.ShareOwnHomeDirectoryAsCapitalized,
						context.Formatter.EnclosePropertyValue(ShareName));
				}
				else
				{
					string template;
					if (context.ObjTypeFormat)
					{
						template = ActionNameTemplates.ShareHomeDirectoryPresentSpecificCapitalized;
					}
					else
					{
						template = ActionNameTemplates.ShareHomeDirectoryAsTargetObjectDefinedCapitalized;
					}

					operationName = string.Format(CultureInfo.CurrentCulture, template, context.GetTargetObjectDisplayName(), context.Formatter.EnclosePropertyValue(ShareName));
				}

				context.ResultBuilder.SetPrimaryItem(operationName);
			}
			else
			{
				if (isUser)
				{
					operationName = ActionNameTemplates.ShareHomeDirectoryTheUserCapitalized;
				}
				else if (context.IsTargetObjectOwnAccount)
				{
					operationName = ActionNameTemplates.ShareOwnHomeDirectoryCapitalized;
				}
				else
				{
					string template;
					if (context.ObjTypeFormat)
					{
						// Without a share name, this branch reuses the "the user" template and
						// passes the display name as a format argument.
						template = ActionNameTemplates.ShareHomeDirectoryTheUserCapitalized;
					}
					else
					{
						template = ActionNameTemplates.ShareHomeDirectoryTargetObjectDefinedCapitalized;
					}

					operationName = string.Format(CultureInfo.CurrentCulture, template, context.GetTargetObjectDisplayName());
				}

				context.ResultBuilder.SetPrimaryItem(operationName);
			}
		}

		#endregion
	}
}

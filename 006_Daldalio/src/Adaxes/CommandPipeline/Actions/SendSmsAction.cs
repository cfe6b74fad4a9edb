/*
 * Defines a pipeline action that sends an SMS through the target object. It holds recipient
 * numbers, message text and an async flag. These values are saved to and read from XML, and value
 * references in them are resolved against the target object. The send itself goes through
 * IAdmSmsOps.SendSmsEx. When the HTTP SMS sender fails, the raw HTTP response is also written to
 * the command's execution log.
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
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class SendSmsAction : ActionBase, IAdmSendSmsAction
	{
		/// <summary>
		/// GetSchema and XsdTypeQualifiedName both return this name, so the schema type and the
		/// serialized type name always agree.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(
			"SendSmsAction",
			XmlSerializationHelper.AdaxesNamespace);

		private string mobileNumbers;
		private string smsText;
		/// <summary>
		/// Passed unchanged to SendSmsEx as its third argument.
		/// </summary>
		private bool sendAsync;

		private const string currentVersion = "1.0";
		/// <summary>
		/// WriteXml and the ReadXml overrides share these names, so renaming one breaks reading of
		/// XML written earlier.
		/// </summary>
		private const string tagMobileNumbers = "mobileNumbers";
		private const string tagSmsText = "smsText";
		private const string attrSendAsync = "sendAsync";
		private const string xsdType = "SendSmsAction";

		public SendSmsAction()
		{
		}

		public SendSmsAction(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
		{
		}

		#region IAdmSendSmsAction members

		[DirectorySerializableMember("adm-MobileNumbers")]
		public string MobileNumbers
		{
			get { return this.mobileNumbers; }
			set { this.mobileNumbers = value; }
		}

		[DirectorySerializableMember("adm-SmsText")]
		public string SmsText
		{
			get { return this.smsText; }
			set { this.smsText = value; }
		}

		[DirectorySerializableMember("adm-AsyncMode")]
		public bool SendAsync
		{
			get { return this.sendAsync; }
			set { this.sendAsync = value; }
		}

		#endregion

		#region IAdmAction methods

		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// The target object is ignored. Only the string is compared, case-insensitively,
			// against the same text that BuildOperationTypes adds, so "Send SMS" matches.
			return String.Compare("send sms", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region Serialization

		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// An XmlWriter accepts attributes only before element content, so this is written
			// before base.WriteXml and before the child elements below.
			XmlSerializationHelper.WriteBoolAttribute(writer, attrSendAsync,
				null, this.SendAsync);

			base.WriteXml(writer);

			// write MobileNumbers
			if (!string.IsNullOrEmpty(this.MobileNumbers))
			{
				// A null or empty value writes no element; on reading, ReadXmlPrepare restores it
				// as an empty string.
				writer.WriteElementString(tagMobileNumbers, XmlSerializationHelper.AdaxesNamespace, this.MobileNumbers);
			}

			// write SmsText
			if (!string.IsNullOrEmpty(this.SmsText))
			{
				writer.WriteElementString(tagSmsText, XmlSerializationHelper.AdaxesNamespace, this.SmsText);
			}
		}

		/// <summary>
		/// The XmlSchemaProvider attribute names this method; it adds the shared core schema to the
		/// set and returns this action's type name.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}

		protected override void ReadXmlPrepare(out object state)
		{
			// The two text properties are reset after the base preparation, so a reused instance
			// keeps no values from an earlier read when the XML lacks an element.
			base.ReadXmlPrepare(out state);

			// Reset data
			this.MobileNumbers = String.Empty;
			this.SmsText = String.Empty;
		}

		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			this.SendAsync = XmlSerializationHelper.ReadBoolAttribute(reader, attrSendAsync,
				null, false);
		}

		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			// Base elements are checked first. Returning true marks the current element as
			// consumed; false leaves it to the caller as unrecognized.
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}

			if (reader.IsStartElement(tagMobileNumbers, XmlSerializationHelper.AdaxesNamespace))
			{
				// ReadString takes the element's text content as the new value.
				this.MobileNumbers = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagSmsText, XmlSerializationHelper.AdaxesNamespace))
			{
				this.SmsText = reader.ReadString();
				return true;
			}

			return false;
		}

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		#endregion

		/// <summary>
		/// Replaces value references in the recipients and in the text using the target object or
		/// the custom retriever. Each field gets its own helper with its own error templates, so
		/// each warning says which field failed.
		/// </summary>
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

			base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

			ValueReferencesHelper referencesHelper = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInSmsRecipientsTemplate,
				Strings.ErrorInvalidReferencesInSmsRecipientsTemplate,
				Strings.ErrorEmptySmsRecipientsAfterResolvingReferencesTemplate);

			this.MobileNumbers = referencesHelper.ResolveValueReference(
				this.MobileNumbers, targetObject, customRetriever);

			ValueReferencesHelper referencesHelper1 = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInSmsTextTemplate,
				Strings.ErrorInvalidReferencesInSmsTextTemplate,
				Strings.ErrorEmptySmsTextAfterResolvingReferencesTemplate);

			this.SmsText = referencesHelper1.ResolveValueReference(
				this.SmsText, targetObject, customRetriever);

			// Both fields are resolved before any warning is added; recipient warnings go first,
			// then text warnings.
			if (referencesHelper.Warnings.Length > 0)
			{
				warnings.AddRange(referencesHelper.Warnings);
			}

			if (referencesHelper1.Warnings.Length > 0)
			{
				warnings.AddRange(referencesHelper1.Warnings);
			}
		}

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
				throw new ArgumentNullException("operationTypes");

			// Must match the string that IsOperationOfType compares against.
			operationTypes.Add("send sms");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			CheckTargetObject(targetObject, false);

			// If the target lacks IAdmSmsOps, an InvalidCastException naming that interface is
			// thrown before anything is sent.
			IAdmSmsOps admObject = targetObject as IAdmSmsOps;
			if (admObject == null)
				throw new InvalidCastException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorObjectNotImplementInterfaceTemplate,
					typeof(IAdmSmsOps).FullName));

			// Send SMS message
			object result = admObject.SendSmsEx(this.MobileNumbers, this.SmsText, this.SendAsync);

			// The action returns whatever SendSmsEx returns, unchanged.
			return result;
		}

	
		protected override object HandleExecutionException(Exception exception, ICommand command)
		{
			object baseResult = base.HandleExecutionException(exception, command);

			// Add details of the error to execution log, as the error message returned by SMS sender component may contain important details
			// of why a request could not be processed.
			if (exception is HttpSmsSenderException smsEx)
			{
				string httpResponse = smsEx.HttpResponse;
				// The base handling runs first, so this entry comes after anything it logged; the
				// entry's message is the raw response text.
				AdmExecutionLogEntry entry = new AdmExecutionLogEntry(1, MessageType.Error, httpResponse, null);
				command.ExecutionLog.Add(entry);
			}

			// The outcome of the base handling is passed on to the caller.
			return baseResult;
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			// Null, empty or whitespace-only text shows the "not specified" string; any other text
			// is shown untrimmed. In XML format the formatter encloses the value before it goes
			// into the template.
			string smsText = string.IsNullOrEmpty(SmsText?.Trim())
				? Strings.SmsTextIsNotSpecified
				: SmsText;
			string value = context.IsXmlFormat
				? context.Formatter.EnclosePropertyValue(smsText)
				: smsText;
			string formattedResult = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.SendSmsPresentSpecificCapitalized, value);
			context.ResultBuilder.SetPrimaryItem(formattedResult);
		}
	}
}

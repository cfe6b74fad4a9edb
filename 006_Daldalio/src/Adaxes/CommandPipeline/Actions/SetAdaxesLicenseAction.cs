/*
 * Defines a pipeline action that applies a license blob to a configuration object by calling
 * IAdmConfigurationSetSettings3.SetLicense. The license bytes are stored as a base64 attribute and
 * the operation as an integer attribute. Both are written before the base XML and read back in
 * ReadXmlAttributes. The operation selects the wording of the display text, while ExecuteAction
 * passes only the license bytes to SetLicense.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class SetAdaxesLicenseAction : ActionBase, IAdmSetAdaxesLicenseAction
	{
		/// <summary>
		/// GetSchema and XsdTypeQualifiedName both return this name.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName(
			"SetAdaxesLicenseAction",
			XmlSerializationHelper.AdaxesNamespace);

		private const string currentVersion = "1.0";
		private const string xsdType = "SetAdaxesLicenseAction";
		private const string attLlicense = "license";
		private const string attrOperation = "operation";

		/// <summary>
		/// When null, WriteXml writes no license attribute.
		/// </summary>
		private byte[] license;
		/// <summary>
		/// Defaults to append, which the display text shows with the activate template.
		/// </summary>
		private ADS_PROPERTY_OPERATION_ENUM operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;

		public SetAdaxesLicenseAction()
			: base()
		{
		}

		public SetAdaxesLicenseAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#region IAdmSetAdaxesLicenseAction members

		public object License
		{
			get { return this.license; }
			// Null is accepted; any non-null value that is not a byte array makes the cast throw
			// InvalidCastException.
			set { this.license = (byte[])value; }
		}

		public ADS_PROPERTY_OPERATION_ENUM Operation
		{
			get
			{
				return this.operation;
			}
			set
			{
				// Only the three operations that BuildOperationDisplayData has templates for are
				// accepted; any other value throws.
				if (value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
					value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
					value != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
					throw new ArgumentOutOfRangeException("value");

				this.operation = value;
			}
		}

		#endregion

		#region IAdmAction methods

		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			return String.Compare("set adaxes license", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region Serialization

		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			if (this.license != null)
			{
				// Base64 lets the binary license fit in an attribute, and ReadXmlAttributes
				// decodes it the same way.
				string licenseData = Convert.ToBase64String(this.license);
				writer.WriteAttributeString(attLlicense, null, licenseData);
			}

			// The enum is stored as its integer value. It is written before base.WriteXml because
			// attributes must come before any element content.
			XmlSerializationHelper.WriteIntAttribute(writer, attrOperation, null, (int)this.operation);

			base.WriteXml(writer);
		}

		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}

		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			string license = XmlSerializationHelper.ReadStringAttribute(reader, attLlicense, null, false);
			// A missing or empty attribute sets the field to null, so a null license reads back as
			// null.
			this.license = !string.IsNullOrEmpty(license) ? Convert.FromBase64String(license) : null;

			int operationIndex = XmlSerializationHelper.ReadIntAttribute(reader, attrOperation, null, true);
			// This only checks that the integer is a defined enum member. The field is then set
			// directly, skipping the Operation setter's check, so any other defined member reaches
			// the default branch of BuildOperationDisplayData.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_PROPERTY_OPERATION_ENUM), operationIndex);
			this.operation = (ADS_PROPERTY_OPERATION_ENUM)operationIndex;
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

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
				throw new ArgumentNullException("operationTypes");

			operationTypes.Add("set adaxes license");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");

			CheckTargetObject(targetObject, true);

			// If the target lacks this interface, an InvalidCastException naming the interface
			// type is thrown before SetLicense is called.
			IAdmConfigurationSetSettings3 admObject = targetObject as IAdmConfigurationSetSettings3;
			if (admObject == null)
				throw new InvalidCastException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
					typeof(IAdmConfigurationSetSettings3)));

			// After SetLicense returns, the action result is null.
			admObject.SetLicense(this.license);
			
			// no errors
			return null;
		}

		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			string param;
			// Each allowed operation picks its own template. Any other value shows the "not
			// available" text and returns without formatting.
			switch (operation)
			{
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
					param = ActionNameTemplates.SetLicenseActivatePresentCapitalizedTemplate;
					break;
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
					param = ActionNameTemplates.SetLicenseUpdatePresentCapitalizedTemplate;
					break;
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
					param = ActionNameTemplates.SetLicenseRemovePresentCapitalizedTemplate;
					break;
				default:
					context.ResultBuilder.SetPrimaryItem(Strings.NotAvailable);
					return;
			}

			// The fixed license label is enclosed as an object name in XML format, then inserted
			// into the chosen template.
			string licenseName = context.IsXmlFormat
				? context.Formatter.EncloseObjectName(ActionNameTemplates.SetLicenseAdaxesLicense)
				: ActionNameTemplates.SetLicenseAdaxesLicense;

			string formattedResult = string.Format(CultureInfo.CurrentCulture, param, licenseName);
			context.ResultBuilder.SetPrimaryItem(formattedResult);
		}
	}
}

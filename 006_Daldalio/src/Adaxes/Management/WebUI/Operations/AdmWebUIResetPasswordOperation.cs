/*
 * Reset Password button settings. Besides the shared operation state, it holds optional reset
 * password settings and a custom message. Each is kept in one field, exposed through an
 * interface-typed property for callers and a concrete-typed property for XmlSerializer. When no
 * explicit values are stored, it falls back to group 0 and priority 5.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIResetPasswordOperation
	[XmlRoot(ElementName = AdmWebUIOperation.ResetPasswordOperationName, Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIResetPasswordOperation :
		AdmWebUIOperation, IAdmWebUIResetPasswordOperation
	{
		private AdmWebUIResetPasswordSettings parameters;
		private AdmWebUICustomMessage customMessage;

		#region Properties
		[XmlIgnore]
		public IAdmWebUIResetPasswordSettings Parameters
		{
			// When nothing is stored, returns a new default object without keeping it. Changes to
			// that object are lost unless it is assigned back.
			get { return parameters ?? new AdmWebUIResetPasswordSettings(); }
			// The cast requires the concrete AdmWebUIResetPasswordSettings, and any other
			// implementation throws InvalidCastException. Null clears the field.
			set { parameters = (AdmWebUIResetPasswordSettings)value; }
		}

		[XmlIgnore]
		public IAdmWebUICustomMessage CustomMessage
		{
			// Same as Parameters: a fresh default that is not saved when the field is empty, and
			// the setter needs the concrete AdmWebUICustomMessage.
			get { return customMessage ?? new AdmWebUICustomMessage(); }
			set { customMessage = (AdmWebUICustomMessage)value; }
		}

		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_PASSWORD; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}


		protected override int DefaultOrderPriority
		{
			get { return 5; }
		}
		#endregion

		#region XML serialization
		/// <summary>
		/// Gets or sets the reset password settings
		/// </summary>
		[XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIResetPasswordSettings ParametersInternal
		{
			get
			{
				// Returns the raw field, so a null value leaves the parameters element out of the
				// XML instead of writing a default.
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}

		/// <summary>
		/// Gets or sets the custom message.
		/// </summary>
		[XmlElement("customMessage", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUICustomMessage CustomMessageInternal
		{
			get
			{
				return customMessage;
			}
			set
			{
				customMessage = value;
			}
		}
		#endregion
	}
	#endregion
}

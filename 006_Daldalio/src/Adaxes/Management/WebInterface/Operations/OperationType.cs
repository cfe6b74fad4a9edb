/*
 * Declares three operation types, each mapped to an XML root element name and an OperationType
 * value. Converting to and from DTOs goes entirely through the shared base helpers ToDtoCore and
 * FromDtoCore. None of these types adds fields of its own.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
    #region SendSmsOperation

    /// <summary>
    /// Serialized as a sendSMS element in the Adaxes namespace.
    /// </summary>
    [XmlRoot("sendSMS", Namespace = AdaxesXml.NamespaceUri)]
    public class SendSmsOperation : OperationBase
    {
        public override OperationType OperationType => OperationType.SendSms;

        public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
        {
            return this.ToDtoCore();
        }

        public override void FromDto(OperationDtoBase dto)
        {
            this.FromDtoCore(dto);
        }
    }

    #endregion
	#region ViewOperation

	/// <summary>
	/// Serialized as a view element in the Adaxes namespace.
	/// </summary>
	[XmlRoot("view", Namespace = AdaxesXml.NamespaceUri)]
	public class ViewOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.View;

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return this.ToDtoCore();
		}

		public override void FromDto(OperationDtoBase dto)
		{
			this.FromDtoCore(dto);
		}
	}

	#endregion

	#region UnlockAccountOperation

	/// <summary>
	/// Serialized as an unlockAccount element in the Adaxes namespace.
	/// </summary>
	[XmlRoot("unlockAccount", Namespace = AdaxesXml.NamespaceUri)]
	public class UnlockAccountOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.UnlockAccount;

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return this.ToDtoCore();
		}

		public override void FromDto(OperationDtoBase dto)
		{
			this.FromDtoCore(dto);
		}
	}

	#endregion
} // Daldalio.Adaxes.Management.WebInterface.Operations

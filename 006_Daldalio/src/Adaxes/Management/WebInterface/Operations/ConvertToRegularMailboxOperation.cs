/*
 * Describes an obsolete operation, marked in favour of ConvertMailboxOperation, that keeps its own
 * XML root and OperationType. It has no settings, so DTO conversion goes entirely through the base
 * ToDtoCore and FromDtoCore.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[Obsolete( "Use ConvertMailboxOperation class" )]
	[XmlRoot(ElementName = "convertToRegularMailbox", Namespace = AdaxesXml.NamespaceUri)]
	public class ConvertToRegularMailboxOperation : OperationBase
	{
		public override OperationType OperationType => OperationType.ConvertToRegularMailbox;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			return ToDtoCore();
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );
		}
	}
}

using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Copy operation, which specifies the attributes copied when cloning an object and a summary
	/// shown to the operator.
	/// </summary>
	[XmlRoot( ElementName = "copy", Namespace = AdaxesXml.NamespaceUri )]
	public class CopyOperation: OperationBase
	{
		private CopyObjectSettings copyObjectSettings = new CopyObjectSettings();

		/// <summary>
		/// Specifies object attributes to be copied.
		/// </summary>
		[XmlIgnore]
		public CopyObjectSettings CopyObjectSettings
		{
			get
			{
				return copyObjectSettings;
			}
			set
			{
				copyObjectSettings = value;
			}
		}

		/// <summary>
		/// Specifies object attributes to be copied.
		/// </summary>
		[XmlElement("copyObjectSettings", Namespace = AdaxesXml.NamespaceUri)]
		public CopyObjectSettings CopyObjectSettingsInternal
		{
			get
			{
				return copyObjectSettings;
			}
			set
			{
				// A null value from XML is replaced, so CopyObjectSettings stays non-null unless
				// it is assigned null through the public property.
				copyObjectSettings = value ?? new CopyObjectSettings();
			}
		}

		private OperationSummarySettings summary = new OperationSummarySettings();

		/// <summary>
		/// Specifies operation summary, a message shown to the operator who has selected the
		/// Copy operation on the Clone tab of the Create User dialog.
		/// </summary>
		[XmlIgnore]
		public OperationSummarySettings Summary
		{
			get
			{
				// The public setter accepts null, so the getter creates the summary again when it
				// is accessed.
				return summary ?? ( summary = new OperationSummarySettings() );
			}
			set
			{
				summary = value;
			}
		}

		/// <summary>
		/// Specifies operation summary, a message shown to the operator
		/// who has selected the Copy operation on the Clone tab
		/// of the Create User dialog.
		/// </summary>
		[XmlElement("summary", Namespace = AdaxesXml.NamespaceUri)]
		public OperationSummarySettings SummaryInternal
		{
			get
			{
				return summary;
			}
			set
			{
				summary = value;
			}
		}

		public override OperationType OperationType => OperationType.Copy;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			CopyOperationDto dto = new CopyOperationDto();
			FillDtoCore( dto );
			dto.CopyObjectSettings = CopyObjectSettings.ToDto();
			dto.Summary = (Models.WebApp.WebInterfaceConfiguration.Common.OperationSummarySettingsDto)Summary.ToDto();

			return dto;
		}

		/// <summary>
		/// Null parts in the transfer object keep the current copy settings and summary.
		/// </summary>
		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );
			var copyOperationDto = (CopyOperationDto)dto;
			if ( copyOperationDto.CopyObjectSettings != null )
			{
				CopyObjectSettings.FromDto( copyOperationDto.CopyObjectSettings );
			}

			if ( copyOperationDto.Summary != null )
			{
				Summary.FromDto( copyOperationDto.Summary );
			}
		}
	}
}

/*
 * Describes the add-members operation, which is read from and written to XML and converted to and
 * from a DTO. It keeps the current CriteriaSettings alongside an obsolete filter flag and obsolete
 * filter settings, which can still be read from XML. When no criteria settings are stored, ToDto
 * folds that obsolete pair into criteria settings. FromDto copies the common fields through the
 * base class and then applies any incoming criteria settings.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot( ElementName = "addMembers", Namespace = AdaxesXml.NamespaceUri )]
	public class AddMembersOperation: OperationBase
	{
		/// <summary>
		/// Shared by the FilterEnabled attribute and the name check in SetObsoleteAttributes, so
		/// both look for the same attribute name.
		/// </summary>
		private const string filterEnabledAttr = "filterEnabled"; 
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool filterEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private MembersFilterSettings filterSettings;
		private CriteriaSettings criteriaSettings;

		/// <summary>
		/// Specifies if item filtering is enabled in the Select Members dialog.
		/// </summary>
		[XmlAttribute( filterEnabledAttr )]
		[Obsolete( "Deprecated since Adaxes 2022. Use CriteriaSettings instead." )]
		public bool FilterEnabled
		{
			get
			{
				return filterEnabled;
			}
			set
			{
				filterEnabled = value;
			}
		}

		/// <summary>
		/// Specifies predefined filters for item selection in the Select Members dialog.
		/// </summary>
		[XmlIgnore]
		[Obsolete( "Deprecated since Adaxes 2022. Use Criteria settings instead." )]
		public MembersFilterSettings FilterSettings
		{
			get
			{
				return filterSettings;
			}
			set
			{
				filterSettings = value;
			}
		}


		/// <summary>
		/// Specifies predefined filters for item selection in the Select Members dialog.
		/// </summary>
		[XmlElement( "filterSettings", Namespace = AdaxesXml.NamespaceUri )]
		public MembersFilterSettings FilterSettingsInternal
		{
			// Returning null makes the serializer write no filterSettings element, so the obsolete
			// filter settings are read from XML but not written back.
			get { return null; }
			set { filterSettings = value; }
		}

		[XmlAnyAttribute]
		public override XmlAttribute[] UnknownAttributes
		{
			set
			{
				// A null or empty array of unmatched attributes leaves FilterEnabled as it is.
				if ( value != null && value.Length > 0 )
				{
					SetObsoleteAttributes( value );
				}
			}
		}

		[Obsolete( "Deprecated since Adaxes 2022." )]
		private void SetObsoleteAttributes( XmlAttribute[] attributes )
		{
			foreach ( XmlAttribute attr in attributes )
			{
				// attr.Name is the qualified name, so only an unprefixed filterEnabled matches. A
				// value that bool.TryParse rejects, such as "yes", is skipped and FilterEnabled
				// keeps its prior value.
				if ( attr.Name == filterEnabledAttr && bool.TryParse( attr.Value, out bool enabled ) )
				{
					FilterEnabled = enabled;
				}
			}
		}

		/// <summary>
		/// Specifies Criteria Settings in Select Members dialog.
		/// </summary>
		[XmlElement("criteriaSettings", Namespace = AdaxesXml.NamespaceUri)]
		public CriteriaSettings CriteriaSettings
		{
			get
			{
				return criteriaSettings;
			}
			set
			{
				criteriaSettings = value;
			}
		}
		public override OperationType OperationType => OperationType.AddMembers;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			AddMembersOperationDto dto = new AddMembersOperationDto();
			FillDtoCore( dto );
			dto.CriteriaSettings = CriteriaSettingsToDto();

			return dto;
		}

		public override void FromDto( OperationDtoBase dto )
		{
			ExceptionHelper.ThrowIfNull( dto, "dto" );
			FromDtoCore( dto );
			// The cast throws InvalidCastException when dto is a different operation DTO type.
			var criteriaSettingsDto = ( (AddMembersOperationDto)dto ).CriteriaSettings;
			if ( criteriaSettingsDto != null )
			{
				// Settings are created only when the DTO carries criteria settings; a null value
				// in the DTO leaves the stored settings unchanged.
				CriteriaSettings ??= new CriteriaSettings();
				CriteriaSettings.FromDto( criteriaSettingsDto );
			}
		}

		/// <summary>
		/// Stored criteria settings take precedence; otherwise the obsolete filter settings are
		/// converted. For example, with no criteria settings, filter settings present and
		/// filterEnabled true, the result has Mode Specific; with filterEnabled false it has Mode
		/// Default. With neither present, a new CriteriaSettings is converted, so a DTO is still
		/// produced from default settings.
		/// </summary>
		private CriteriaSettingsDto CriteriaSettingsToDto()
		{
			var settings = criteriaSettings;
			if ( settings == default )
			{
				settings = filterSettings?.ToCriteriaSettings();
				if ( settings != null )
					settings.Mode = filterEnabled ? CriteriaSettingsMode.Specific : CriteriaSettingsMode.Default;
			}

			return ( settings ?? new CriteriaSettings() ).ToDto();
		}
	}
}

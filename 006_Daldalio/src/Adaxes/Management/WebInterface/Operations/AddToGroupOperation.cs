/*
 * Describes the add-to-group operation for XML and DTO conversion, following the same pattern as
 * the add-members operation but with CriteriaItemSettings. The obsolete filter settings and
 * filterEnabled flag can still be read from XML. When no criteria are stored, ToDto turns them
 * into criteria item settings. FromDto copies the common fields and then applies incoming criteria
 * onto the lazily created Criteria.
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
	[XmlRoot( ElementName = "addToGroup", Namespace = AdaxesXml.NamespaceUri )]
	public class AddToGroupOperation: OperationBase
	{
		private const string filterEnabledAttr = "filterEnabled";
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private bool filterEnabled;
		[Obsolete("Deprecated since Adaxes 2022. Use Criteria Settings instead")]
		private GroupFilterSettings filterSettings;
		private CriteriaItemSettings criteria;

		/// <summary>
		/// Specifies if item filtering is enabled in the Select Members dialog.
		/// </summary>
		[XmlAttribute( filterEnabledAttr )]
		[Obsolete("Deprecated since Adaxes 2022. Use CriteriaSettings instead.")]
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
		[Obsolete( "Deprecated since Adaxes 2022. Use Criteria Settings instead" )]
		public GroupFilterSettings FilterSettings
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
		public GroupFilterSettings FilterSettingsInternal
		{
			// Returning null keeps the serializer from writing the obsolete filterSettings
			// element; reading it from XML still fills the field.
			get { return null; }
			set { filterSettings = value; }
		}

		[XmlAnyAttribute]
		public override XmlAttribute[] UnknownAttributes
		{
			set
			{
				// A null or empty set of unmatched attributes leaves FilterEnabled unchanged.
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
				// The flag is updated only by an attribute whose qualified name is exactly
				// filterEnabled and whose value bool.TryParse accepts, such as "true" or "False".
				if ( attr.Name == filterEnabledAttr && bool.TryParse( attr.Value, out bool enabled ) )
				{
					FilterEnabled = enabled;
				}
			}
		}

		/// <summary>
		/// Specifies Criteria Settings in Select Members dialog.
		/// </summary>
		[XmlElement( "criteria", Namespace = AdaxesXml.NamespaceUri )]
		public CriteriaItemSettings Criteria
		{
			get
			{
				// The first read stores a new instance in the field. After any read of Criteria,
				// CriteriaItemSettingsToDto therefore no longer falls back to the obsolete filter
				// settings.
				return criteria ??= new CriteriaItemSettings();
			}
			set
			{
				criteria = value;
			}
		}

		public override OperationType OperationType => OperationType.AddToGroup;

		public override OperationDtoBase ToDto( WebInterfaceConvertToDtoOptions options )
		{
			AddToGroupOperationDto dto = new AddToGroupOperationDto();
			FillDtoCore( dto );
			dto.Criteria = CriteriaItemSettingsToDto();

			return dto;
		}

		public override void FromDto( OperationDtoBase dto )
		{
			FromDtoCore( dto );
			// The cast throws InvalidCastException when dto is a different DTO type. Null criteria
			// in the DTO leave the stored criteria as they are.
			var criteriaDto = ( (AddToGroupOperationDto)dto ).Criteria;
			if ( criteriaDto != null )
			{
				Criteria.FromDto( criteriaDto );
			}
		}

		private CriteriaItemSettingsDto CriteriaItemSettingsToDto()
		{
			// Reads the field rather than the property, so an unset value can still fall back.
			// With no criteria, filter settings present and filterEnabled false, the converted
			// settings get Enabled false. With neither present, empty CriteriaItemSettings are
			// converted.
			var criteriaItemSettings = criteria;
			if ( criteriaItemSettings == default )
			{
				criteriaItemSettings = filterSettings?.ToCriteriaSettings();
				if ( criteriaItemSettings != null )
					criteriaItemSettings.Enabled = filterEnabled;
			}

			return ( criteriaItemSettings ?? new CriteriaItemSettings() ).ToDto();
		}
	}
}

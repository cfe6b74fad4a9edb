/*
 * Keeps an action of an unrecognised type as its raw XML element, so it can be carried along
 * without losing its data. Create reads the common attributes from the element with lenient
 * parsing. Each overridden property setter writes the new value both to the base and back into
 * that same element, keeping the two in step. ToDto reports only the common fields through an
 * UnknownActionDto.
 */
using System.Globalization;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action of unknown type.
	/// </summary>
	internal class UnknownAction : ActionBase
	{
		private readonly XmlElement xmlElement;

		/// <summary>
		/// Private, so instances come only from Create, which supplies the element.
		/// </summary>
		private UnknownAction(Guid id, string displayName, string description, string confirmation, bool enabled, XmlElement xmlElement)
			:base(id, displayName, description, confirmation, enabled)
		{
			this.xmlElement = xmlElement;
		}

		public XmlElement XmlElement
		{
			get { return xmlElement; }
		}

		public static UnknownAction Create(XmlElement xmlElement)
		{
			if (xmlElement == null)
			{
				throw new ArgumentNullException("xmlElement");
			}

			Guid id;
			// A missing or malformed id attribute yields Guid.Empty instead of an exception.
			if (!Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out id))
			{
				id = Guid.Empty;
			}
			string displayName = xmlElement.GetAttribute(DisplayNameAttrName);
			string description = xmlElement.GetAttribute(DescriptionAttrName);
			string confirmation = xmlElement.GetAttribute(ConfirmationAttrName);
			bool enabled;
			// Boolean.TryParse accepts true or false in any letter case. Anything else, including
			// a missing attribute, leaves the action disabled.
			if (!Boolean.TryParse(xmlElement.GetAttribute(EnabledAttrName), out enabled))
			{
				enabled = false;
			}
			UnknownAction action = new UnknownAction(id, displayName, description, confirmation, enabled, xmlElement);

			int iconIndex;
			// The value is parsed with the invariant culture and NumberStyles.Number, so 1,000 is
			// read as 1000. An unparsable value keeps the base default. Assigning through the
			// overridden property also rewrites the attribute, here as 1000.
			if (Int32.TryParse(xmlElement.GetAttribute(IconIndexAttrName), NumberStyles.Number, CultureInfo.InvariantCulture, out iconIndex))
			{
				action.IconIndex = iconIndex;
			}

			bool isCustomConfirmationEnabled;
			if (Boolean.TryParse(xmlElement.GetAttribute(IsCustomConfirmationEnabledAttrName), out isCustomConfirmationEnabled))
			{
				action.IsCustomConfirmationEnabled = isCustomConfirmationEnabled;
			}

			return action;
		}

		public override string DisplayName
		{
			get
			{
				return base.DisplayName;
			}
			set
			{
				base.DisplayName = value;
				// Null is written as an empty attribute value.
				xmlElement.SetAttribute(DisplayNameAttrName, value ?? string.Empty);
			}
		}

		public override string Description
		{
			get
			{
				return base.Description;
			}
			set
			{
				base.Description = value;
				xmlElement.SetAttribute(DescriptionAttrName, value ?? string.Empty);
			}
		}

		public override string Confirmation
		{
			get
			{
				return base.Confirmation;
			}
			set
			{
				base.Confirmation = value;
				xmlElement.SetAttribute(ConfirmationAttrName, value ?? string.Empty);
			}
		}

		public override bool IsCustomConfirmationEnabled
		{
			get
			{
				return base.IsCustomConfirmationEnabled;
			}
			set
			{
				base.IsCustomConfirmationEnabled = value;
				xmlElement.SetAttribute(IsCustomConfirmationEnabledAttrName, XmlSerializationHelper.ConvertBoolToStr(value));
			}
		}

		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				xmlElement.SetAttribute(EnabledAttrName, XmlSerializationHelper.ConvertBoolToStr(value));
			}
		}

		public override int IconIndex
		{
			get
			{
				return base.IconIndex;
			}
			set
			{
				base.IconIndex = value;
				// Written with the invariant culture, so Create's invariant parsing reads it back
				// the same way whatever the current culture is.
				xmlElement.SetAttribute(IconIndexAttrName, value.ToString(CultureInfo.InvariantCulture));
			}
		}

		public override ActionType ActionType
		{
			get
			{
				return ActionType.Unknown;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			UnknownActionDto dto = new UnknownActionDto();

			FillDtoCore(dto, options);

			return dto;
		}
	}
}

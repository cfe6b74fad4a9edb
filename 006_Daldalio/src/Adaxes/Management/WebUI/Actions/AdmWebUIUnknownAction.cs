/*
 * Wraps a raw XML action element whose ActionType is reported as unknown. Create reads only the
 * common action attributes into the base and keeps the element itself. Each overridden setter then
 * updates both the base value and the matching attribute on that element, so later edits stay
 * mirrored in the XML. A null text value is written as an empty attribute, while the base property
 * keeps null.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Utils;
using System;
using System.Globalization;
using System.Xml;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	internal class AdmWebUIUnknownAction : AdmWebUIAction
	{
		private XmlElement xmlElement;

		public override string DisplayName
		{
			get
			{
				return base.DisplayName;
			}
			set
			{
				base.DisplayName = value;
				xmlElement.SetAttribute("displayName", value ?? string.Empty);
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
				xmlElement.SetAttribute("description", value ?? string.Empty);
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
				xmlElement.SetAttribute("confirmation", value ?? string.Empty);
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
				xmlElement.SetAttribute("isCustomConfirmationEnabled", XmlSerializationHelper.ConvertBoolToStr(value));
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
				xmlElement.SetAttribute("enabled", XmlSerializationHelper.ConvertBoolToStr(value));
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
				xmlElement.SetAttribute("iconIndex", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNKNOWN;

		public XmlElement XmlElement => xmlElement;

		/// <summary>
		/// The constructor is private, so instances come only from Create. The base constructor
		/// assigns fields directly, so the overridden setters never run before xmlElement is set
		/// here.
		/// </summary>
		private AdmWebUIUnknownAction(Guid id, string displayName, string description, string confirmation, bool enabled, XmlElement xmlElement)
			: base(id, displayName, description, confirmation, enabled)
		{
			this.xmlElement = xmlElement;
		}

		public static AdmWebUIUnknownAction Create(XmlElement xmlElement)
		{
			if (xmlElement == null)
			{
				throw new ArgumentNullException("xmlElement");
			}
			Guid id;
			// XmlElement.GetAttribute returns an empty string for a missing attribute. So an
			// absent or malformed id gives Guid.Empty, absent texts become empty strings rather
			// than null, and an absent enabled attribute gives false.
			if (!Guid.TryParse(xmlElement.GetAttribute("id"), out id))
			{
				id = Guid.Empty;
			}
			string displayName = xmlElement.GetAttribute("displayName");
			string description = xmlElement.GetAttribute("description");
			string confirmation = xmlElement.GetAttribute("confirmation");
			if (!bool.TryParse(xmlElement.GetAttribute("enabled"), out var enabled))
			{
				enabled = false;
			}
			AdmWebUIUnknownAction action = new AdmWebUIUnknownAction(id, displayName, description, confirmation, enabled, xmlElement);
			// These values are set through the properties after construction, so the parsed values
			// are written back onto the element. NumberStyles.Number accepts "1,000", which is
			// stored as 1000 and rewritten as "1000". An unparsable icon index keeps the base
			// default of -1.
			if (int.TryParse(xmlElement.GetAttribute("iconIndex"), NumberStyles.Number, CultureInfo.InvariantCulture, out var iconIndex))
			{
				action.IconIndex = iconIndex;
			}
			if (bool.TryParse(xmlElement.GetAttribute("isCustomConfirmationEnabled"), out var isCustomConfirmationEnabled))
			{
				action.IsCustomConfirmationEnabled = isCustomConfirmationEnabled;
			}
			return action;
		}
	}
}

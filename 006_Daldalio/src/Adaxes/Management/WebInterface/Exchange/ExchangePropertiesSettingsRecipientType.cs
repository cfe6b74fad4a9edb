/*
 * Pairs one recipient type with an enabled flag and a settings object for XML storage. The flag
 * and the type are written as attributes, with the type stored as its integer value, and the
 * settings are written as a namespaced child element. The public properties serve code and the
 * Internal ones serve the serializer. The public settings getter creates an empty settings object
 * on first read if none is set, while the serializer-facing getter returns the field unchanged.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
	public class ExchangePropertiesSettingsRecipientType
	{
		bool enabled;
		ExchangePropertiesRecipientType recipientType;
		ExchangePropertiesSettings exchangePropertiesSettings;

		public ExchangePropertiesSettingsRecipientType()
		{
		}

		public ExchangePropertiesSettingsRecipientType(
			bool enabled,
			ExchangePropertiesRecipientType recipientType, 
			ExchangePropertiesSettings exchangePropertiesSettings)
		{
			this.enabled = enabled;
			this.recipientType = recipientType;
			this.exchangePropertiesSettings = exchangePropertiesSettings;
		}

		#region Public properties
		
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		[XmlIgnore]
		public ExchangePropertiesRecipientType RecipientType
		{
			get
			{
				return recipientType;
			}
			set
			{
				recipientType = value;
			}
		}

		[XmlIgnore]
		public ExchangePropertiesSettings ExchangePropertiesSettings
		{
			get
			{
				if (exchangePropertiesSettings == null)
				{
					exchangePropertiesSettings = new ExchangePropertiesSettings();
				}
				return exchangePropertiesSettings;
			}
			set
			{
				exchangePropertiesSettings = value;
			}
		}

		#endregion

		#region Internal serialization properties

		[XmlAttribute("recipientType")]
		public int RecipientTypeInternal
		{
			get
			{
				return (int)recipientType;
			}
			set
			{
				// Any integer is cast without a check, so a value with no named member is kept as
				// it is.
				recipientType = (ExchangePropertiesRecipientType)value;
			}
		}

		[XmlElement("exchangePropertiesSettings", Namespace = "http://daldalio.com/adaxes")]
		public ExchangePropertiesSettings ExchangePropertiesSettingsInternal
		{
			// Returns the raw field, so a settings object that was never set stays null and is
			// left out of the XML rather than written as an empty element.
			get
			{
				return exchangePropertiesSettings;
			}
			set
			{
				exchangePropertiesSettings = value;
			}
		}

		#endregion
	}
}

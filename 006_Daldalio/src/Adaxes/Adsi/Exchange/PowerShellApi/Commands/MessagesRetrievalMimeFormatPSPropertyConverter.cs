/*
 * Translates the MIME format used for message retrieval between its interop enum and seven
 * PowerShell names such as "TextOnly", "HtmlOnly" and "Tnef". Unlike the member join and depart
 * converters, BestBodyFormat is the default in both directions. A null enum value reads as
 * "BestBodyFormat", and null or unrecognised text writes back as BESTBODYFORMAT. Enum values
 * outside the seven known cases throw ArgumentOutOfRangeException when read. One shared instance
 * is exposed through Instance.
 */
using System;
using System.Globalization;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Property converter for msExchMessagesRetrievalMimeFormat.
	/// </summary>
	internal class MessagesRetrievalMimeFormatPSPropertyConverter : PSPropertyConverter
	{
		/// <summary>
		/// Each constant is both the text returned by ConvertToPowerShell and the only name
		/// accepted by ConvertFromPowerShell, so renaming one changes what is shown and what is
		/// accepted.
		/// </summary>
		private const string TextOnlyValue = "TextOnly";
		private const string HtmlOnlyValue = "HtmlOnly";
		private const string HtmlAndTextAlternativeValue = "HtmlAndTextAlternative";
		private const string TextEnrichedOnlyValue = "TextEnrichedOnly";
		private const string TextEnrichedAndTextAlternativeValue = "TextEnrichedAndTextAlternative";
		private const string BestBodyFormatValue = "BestBodyFormat";
		private const string TnefValue = "Tnef";

		/// <inheritdoc />
		public override object ConvertToPowerShell(object value)
		{
			if (value == null)
			{
				// A missing value is shown as "BestBodyFormat" rather than null, so reading a
				// missing value and writing it back stores BESTBODYFORMAT.
				return BestBodyFormatValue;
			}

			// The enum member names differ from the PowerShell names; for example, ENRICHEDTEXT is
			// shown as "TextEnrichedOnly" and HTMLANDALTERNATIVETEXT as "HtmlAndTextAlternative".
			switch ((ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)value)
			{
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT:
					return TextOnlyValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML:
					return HtmlOnlyValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT:
					return HtmlAndTextAlternativeValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT:
					return TextEnrichedOnlyValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT:
					return TextEnrichedAndTextAlternativeValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT:
					return BestBodyFormatValue;
				case ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF:
					return TnefValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		/// <inheritdoc />
		public override object ConvertFromPowerShell(object psValue)
		{
			// Null input and text that matches no name both end with this value; for example,
			// "Html" is not "HtmlOnly" and yields BESTBODYFORMAT.
			var type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT;

			if (psValue == null)
			{
				return type;
			}

			var stringPsValue = (string)LanguagePrimitives.ConvertTo(psValue, typeof(string), CultureInfo.InvariantCulture);

			// Matching ignores case using the current culture's rules rather than an ordinal
			// comparison, so the outcome follows the thread's culture; for example, "htmlonly"
			// maps to HTML.
			if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, TextOnlyValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, HtmlOnlyValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, HtmlAndTextAlternativeValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, TextEnrichedOnlyValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, TextEnrichedAndTextAlternativeValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, BestBodyFormatValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT;
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Equals(stringPsValue, TnefValue))
			{
				type = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF;
			}

			return type;
		}

		/// <summary>Gets the singleton instance of this class.</summary>
		public static MessagesRetrievalMimeFormatPSPropertyConverter Instance
		{
			get
			{
				return instance;
			}
		}

		// Singleton instance.
		private static readonly MessagesRetrievalMimeFormatPSPropertyConverter instance = new MessagesRetrievalMimeFormatPSPropertyConverter();
	}
}

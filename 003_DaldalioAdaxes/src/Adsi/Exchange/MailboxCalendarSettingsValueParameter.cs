using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// The calendar settings of a mailbox. Value hands out and takes in copies, so the stored
	/// settings change only through the setter.
	/// </summary>
	[Serializable]
	internal class MailboxCalendarSettingsValueParameter : XmlSerializableExchangeParameter
	{
		public MailboxCalendarSettingsValueParameter()
			: base("adm-MsExchMailboxCalendarSettings")
		{
		}

		#region ExchangeParameter Members.

		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			return ExchangeParameterValueReferenceResolver.Create(
				typeof(AdmExchangeMailboxCalendarSettings)
			).ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}

		#endregion ExchangeParameter Members.

		public IAdmExchangeMailboxCalendarSettings Value
		{
			get
			{
				// An unset value reads as default settings instead of null.
				AdmExchangeMailboxCalendarSettings internalValue = this.ValueInternal;
				if (internalValue == null)
					return new AdmExchangeMailboxCalendarSettings();
				else
					return new AdmExchangeMailboxCalendarSettings(internalValue);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				this.ValueInternal = new AdmExchangeMailboxCalendarSettings(value);
			}
		}

		public AdmExchangeMailboxCalendarSettings ValueInternal
		{
			get
			{
				return (AdmExchangeMailboxCalendarSettings)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
	}
}

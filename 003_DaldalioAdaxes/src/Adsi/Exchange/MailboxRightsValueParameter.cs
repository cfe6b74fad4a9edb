using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// The permissions on a mailbox (msExchMailboxSecurityDescriptor). Value hands out and takes in
	/// copies, so the stored rights change only through the setter.
	/// </summary>
	[Serializable]
	internal class MailboxRightsValueParameter : XmlSerializableExchangeParameter
	{
		public MailboxRightsValueParameter()
			: base("msExchMailboxSecurityDescriptor")
		{
		}

		#region ExchangeParameter Members.

		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			return ExchangeParameterValueReferenceResolver.Create(
				typeof(AdmExchangeMailboxRights)
			).ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}

		#endregion ExchangeParameter Members.

		public IAdmExchangeMailboxRights Value
		{
			get
			{
				// An unset value reads as empty rights instead of null.
				AdmExchangeMailboxRights internalValue = this.ValueInternal;
				if (internalValue == null)
					return new AdmExchangeMailboxRights();
				else
					return new AdmExchangeMailboxRights(internalValue);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				this.ValueInternal = new AdmExchangeMailboxRights(value);
			}
		}

		public AdmExchangeMailboxRights ValueInternal
		{
			get
			{
				return (AdmExchangeMailboxRights)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
	}
}

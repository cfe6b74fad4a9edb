/*
 * Holds an auto-reply configuration as the value of an XML-serializable Exchange parameter bound
 * to one fixed directory property. The public Value property works only with copies: reading
 * returns a new configuration, and writing stores a new one built from the argument. Reference
 * resolution is handed to a resolver created for AdmExchangeMailboxAutoReplyConfiguration.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// A COM-visible Exchange parameter with AdmExchangeMailboxAutoReplyConfiguration values.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	[Serializable]
	internal class AutoReplyConfigurationValueParameter : XmlSerializableExchangeParameter
	{
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		public AutoReplyConfigurationValueParameter()
			: base("adm-MsExchMailboxAutoReplyConfiguration")
		{
		}

		#region ExchangeParameter Members.

		protected override object ResolveValueReferences
			(object valueToResolve, ResolveValueReferenceContext context, string parameterDisplayNameArg, List<string> warnings)
		{
			return ExchangeParameterValueReferenceResolver.Create(
				typeof(AdmExchangeMailboxAutoReplyConfiguration)
			).ResolveValueReferences(valueToResolve, context, parameterDisplayNameArg, warnings);
		}

		#endregion ExchangeParameter Members.

		#region IAutoReplyConfigurationValueParameter Members (public).

		/// <summary>
		/// Gets or sets AutoReply configuration value.
		/// </summary>
		public IAdmExchangeMailboxAutoReplyConfiguration Value
		{
			get
			{
				AdmExchangeMailboxAutoReplyConfiguration internalValue = this.ValueInternal;
				// Never returns null. An unset parameter yields a new default configuration, which
				// is not stored.
				if (internalValue == null)
					return new AdmExchangeMailboxAutoReplyConfiguration();
				else
					return new AdmExchangeMailboxAutoReplyConfiguration(internalValue);
			}
			set
			{
				// Null is rejected here, so clearing the value has to go through ValueInternal,
				// which passes null to SetValue.
				if (value == null)
					throw new ArgumentNullException("value");

				this.ValueInternal = new AdmExchangeMailboxAutoReplyConfiguration(value);
			}
		}

		public AdmExchangeMailboxAutoReplyConfiguration ValueInternal
		{
			get
			{
				// No copy is made here; this is the stored instance.
				return (AdmExchangeMailboxAutoReplyConfiguration)this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
		
		#endregion IAutoReplyConfigurationValueParameter Members (public).
	}
}

/*
 * Describes a mailbox's retention hold feature: its enable flag plus a start date and an end date,
 * each kept as a parameter mapped to a directory attribute. The enable parameters may only be null
 * or a retention-hold parameter object. Value references are resolved first in the base, then in
 * those enable parameters, then in each date.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	[Serializable]
	internal class AdmExchangeMailboxRetentionHoldFeature : AdmExchangeMailboxFeature, IAdmExchangeMailboxRetentionHoldFeature
	{
		private const string StartDateName = "StartDate";
		private const string EndDateName = "EndDate";

		public AdmExchangeMailboxRetentionHoldFeature()
			: base( "adm-MsExchRetentionHoldEnabled" )
		{
			// The dates are registered under fixed keys, and the accessors below cast these
			// entries back to DateTimeValueExchangeParameter.
			ExchangeParameter p = new DateTimeValueExchangeParameter( "msExchELCExpirySuspensionStart" );
			this.Parameters.Add( StartDateName, p );

			p = new DateTimeValueExchangeParameter( "msExchELCExpirySuspensionEnd" );
			this.Parameters.Add( EndDateName, p );
		}

		#region IAdmExchangeMailboxRetentionHoldFeature implementation

		/// <summary>
		/// Typed as object and passed to and from the parameter's Value without change.
		/// </summary>
		public object StartDate
		{
			get { return ((DateTimeValueExchangeParameter)this.Parameters[StartDateName]).Value; }
			set { ((DateTimeValueExchangeParameter)this.Parameters[StartDateName]).Value = value; }
		}

		public bool StartDateModificationEnabled
		{
			get { return this.Parameters[StartDateName].ModificationEnabled; }
			set { this.Parameters[StartDateName].ModificationEnabled = value; }
		}

		public object EndDate
		{
			get { return ((DateTimeValueExchangeParameter)this.Parameters[EndDateName]).Value; }
			set { ((DateTimeValueExchangeParameter)this.Parameters[EndDateName]).Value = value; }
		}

		public bool EndDateModificationEnabled
		{
			get { return this.Parameters[EndDateName].ModificationEnabled; }
			set { this.Parameters[EndDateName].ModificationEnabled = value; }
		}

		#endregion

		#region AdmExchangeMailboxFeature overrides

		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD; }
		}

		public override object EnableParameters
		{
			get { return base.EnableParameters; }
			set
			{
				// Any value other than null or an AdmExchangeEnableRetentionHoldParams is rejected
				// with a COM exception carrying HRESULT 0x80005008, and the stored value is left
				// as it was.
				if (value != null && !(value is AdmExchangeEnableRetentionHoldParams))
				{
					throw new ComExceptionBuilder( unchecked( (int)0x80005008 ), null ).CreateException();
				}
				base.EnableParameters = value;
			}
		}

		#endregion

		#region Value references implementation

		internal override void ResolveValueReferences( ResolveValueReferenceContext context, string targetObjectType, List<string> warnings )
		{
			base.ResolveValueReferences( context, targetObjectType, warnings );

			// Enable parameters are resolved only when they are of the retention-hold type, so
			// null is skipped.
			AdmExchangeEnableRetentionHoldParams enableParams = this.EnableParameters as AdmExchangeEnableRetentionHoldParams;
			if (enableParams != null)
			{
				enableParams.ResolveContainedValueReferences( context, warnings );
			}

			// Each date is resolved with its own ExchangeParameterNames entry, and warnings from
			// both dates go into the same list.
			this.Parameters[StartDateName].ResolveContainedValueReferences( context, ExchangeParameterNames.RetentionHoldStartDate, warnings );
			this.Parameters[EndDateName].ResolveContainedValueReferences( context, ExchangeParameterNames.RetentionHoldEndDate, warnings );
		}

		#endregion	
	}
}

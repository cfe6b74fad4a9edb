/*
 * Holds one license SKU record as ten named properties, each registered with an optional converter
 * that translates between the stored value and its PowerShell form. The parameterless constructor
 * registers the keys, and the value constructor chains to it, fills every key and then calls
 * MarkAllPropertiesAsUnmodified. Read-only accessors fetch each entry by the same constant key
 * through GetValueAs. The service status entry nests ServiceStatusPropertySet records through the
 * multi-valued converter that class exposes.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class AccountSkuDetailsPropertySet : PSPropertySet
	{
		/// <summary>
		/// Registers all ten keys: string-valued entries get the string converter, and the ids and
		/// unit counts are registered without one.
		/// </summary>
		public AccountSkuDetailsPropertySet()
		{
			Properties.Add(AccountNameName, new PSProperty(AccountNameName, StringPSPropertyConverter.Instance));
			Properties.Add(AccountObjectIdName, new PSProperty(AccountObjectIdName));
			Properties.Add(AccountSkuIdName, new PSProperty(AccountSkuIdName, StringPSPropertyConverter.Instance));
			Properties.Add(ActiveUnitsName, new PSProperty(ActiveUnitsName));
			Properties.Add(ConsumedUnitsName, new PSProperty(ConsumedUnitsName));
			Properties.Add(SkuIdName, new PSProperty(SkuIdName));
			Properties.Add(SkuPartNumberName, new PSProperty(SkuPartNumberName, StringPSPropertyConverter.Instance));
			Properties.Add(ServiceStatusName, new PSProperty(ServiceStatusName, ServiceStatusPropertySet.ServiceStatusMultiValuedConverter));
			Properties.Add(WarningUnitsName, new PSProperty(WarningUnitsName));
			Properties.Add(TargetClassName, new PSProperty(TargetClassName, StringPSPropertyConverter.Instance));
		}

		/// <summary>
		/// Chains to the parameterless constructor first because the indexer lookups below need the
		/// keys it registers.
		/// </summary>
		public AccountSkuDetailsPropertySet(
			string accountName,
			Guid accountObjectId,
			string accountSkuId,
			int activeUnits,
			int consumedUnits,
			Guid skuId,
			string skuPartNumber,
			int warningUnits,
			IEnumerable<ServiceStatusPropertySet> serviceStatus,
			string targetClass) : this()
		{
			Properties[AccountNameName].Value = accountName;
			Properties[AccountObjectIdName].Value = accountObjectId;
			Properties[AccountSkuIdName].Value = accountSkuId;
			Properties[ActiveUnitsName].Value = activeUnits;
			Properties[ConsumedUnitsName].Value = consumedUnits;
			Properties[SkuIdName].Value = skuId;
			Properties[SkuPartNumberName].Value = skuPartNumber;
			Properties[WarningUnitsName].Value = warningUnits;
			// The List constructor copies the incoming sequence, so later changes to the caller's
			// collection are not seen here; a null sequence throws ArgumentNullException at this
			// line.
			Properties[ServiceStatusName].Value = new List<ServiceStatusPropertySet>(serviceStatus);
			Properties[TargetClassName].Value = targetClass;
			// Called after the last assignment so it covers all ten values; an assignment placed
			// below it would fall outside the call.
			MarkAllPropertiesAsUnmodified();
		}


		public string AccountName
		{
			get { return Properties[AccountNameName].GetValueAs<string>(); }
		}

		public Guid AccountObjectId
		{
			get { return Properties[AccountObjectIdName].GetValueAs<Guid>(); }
		}

		public string AccountSkuId
		{
			get { return Properties[AccountSkuIdName].GetValueAs<string>(); }
		}

		public int ActiveUnits
		{
			get { return Properties[ActiveUnitsName].GetValueAs<int>(); }
		}

		public int ConsumedUnits
		{
			get { return Properties[ConsumedUnitsName].GetValueAs<int>(); }
		}

		public Guid SkuId
		{
			get { return Properties[SkuIdName].GetValueAs<Guid>(); }
		}

		public string SkuPartNumber
		{
			get { return Properties[SkuPartNumberName].GetValueAs<string>(); }
		}

		public IList<ServiceStatusPropertySet> ServiceStatus
		{
			// Read as IList so both shapes fit: the List stored by the value constructor and the
			// array that the multi-valued converter's ConvertFromPowerShell returns.
			get { return Properties[ServiceStatusName].GetValueAs<IList<ServiceStatusPropertySet>>(); }
		}

		public int WarningUnits
		{
			get { return Properties[WarningUnitsName].GetValueAs<int>(); }
		}

		public string TargetClass
		{
			get { return Properties[TargetClassName].GetValueAs<string>(); }
		}

		private const string AccountNameName = "AccountName";
		private const string AccountObjectIdName = "AccountObjectId";
		private const string AccountSkuIdName = "AccountSkuId";
		private const string ActiveUnitsName = "ActiveUnits";
		private const string ConsumedUnitsName = "ConsumedUnits";
		private const string SkuIdName = "SkuId";
		private const string SkuPartNumberName = "SkuPartNumber";
		private const string ServiceStatusName = "ServiceStatus";
		private const string WarningUnitsName = "WarningUnits";
		private const string TargetClassName = "TargetClass";
	}
}

using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	/// <summary>
	/// Mobile-device operations that can be offered; unlike the other containers these flags are
	/// plain fields, so the inherited IsAtLeastOneSettingsEnabled ignores them.
	/// </summary>
	public class ExchangeMobileDevicesSettingsDto : ExchangePropertiesSettingsContainer
	{
		public bool AllowOperationEnabled
		{
			get;
			set;
		}

		public bool BlockOperationEnabled
		{
			get;
			set;
		}

		public bool WipeOperationEnabled
		{
			get;
			set;
		}

		public bool DeleteOperationEnabled
		{
			get;
			set;
		}

		protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			ExchangeMobileDevicesSettingsDto instanceCasted = (ExchangeMobileDevicesSettingsDto)instance;

			// Merging ORs each flag, so an operation enabled in either instance stays enabled.
			AllowOperationEnabled |= instanceCasted.AllowOperationEnabled;
			BlockOperationEnabled |= instanceCasted.BlockOperationEnabled;
			WipeOperationEnabled |= instanceCasted.WipeOperationEnabled;
			DeleteOperationEnabled |= instanceCasted.DeleteOperationEnabled;
		}
	}
}

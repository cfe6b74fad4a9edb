/*
 * Merging combines another instance's four switches into this one by OR-ing each of them, so a
 * merge can turn operations on but never off.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	/// <summary>
	/// Mobile-device operations that can be offered; the flags are stored in the base dictionary, so
	/// the inherited IsAtLeastOneSettingsEnabled sees them.
	/// </summary>
	public class ExchangeMobileDevicesSettingsDto : ExchangePropertiesSettingsContainer
	{
		public bool AllowOperationEnabled
		{
			get { return GetSettings("allowOperationEnabled"); }
			set { SetSettings("allowOperationEnabled", value); }
		}

		public bool BlockOperationEnabled
		{
			get { return GetSettings("blockOperationEnabled"); }
			set { SetSettings("blockOperationEnabled", value); }
		}

		public bool WipeOperationEnabled
		{
			get { return GetSettings("wipeOperationEnabled"); }
			set { SetSettings("wipeOperationEnabled", value); }
		}

		public bool DeleteOperationEnabled
		{
			get { return GetSettings("deleteOperationEnabled"); }
			set { SetSettings("deleteOperationEnabled", value); }
		}

		protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// The argument must be an ExchangeMobileDevicesSettingsDto; any other container type
			// throws InvalidCastException here.
			ExchangeMobileDevicesSettingsDto instanceCasted = (ExchangeMobileDevicesSettingsDto)instance;

			// Each compound assignment goes through the setter, so after a merge all four keys
			// exist in the dictionary, even when false. For example, false merged with true gives
			// true, and true merged with false stays true.
			AllowOperationEnabled |= instanceCasted.AllowOperationEnabled;
			BlockOperationEnabled |= instanceCasted.BlockOperationEnabled;
			WipeOperationEnabled |= instanceCasted.WipeOperationEnabled;
			DeleteOperationEnabled |= instanceCasted.DeleteOperationEnabled;
		}
	}
}

/*
 * Serializable holder that pairs one search preference with its value and status. The properties
 * read and write their fields directly with no checks, so a null Value is kept as given.
 */
using System;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
	[Serializable]
	internal class AdsSearchPrefInfo
	{
		#region Public methods

		public ADM_SEARCHPREF_ENUM SearchPreference
		{
			get { return searchPreference; }
			set { searchPreference = value; }
		}

		public AdsValue Value
		{
			get { return adsValue; }
			set { adsValue = value; }
		}

		public ADS_STATUSENUM Status
		{
			get { return status; }
			set { status = value; }
		}

		#endregion // Public methods

		#region Private fields

		private ADM_SEARCHPREF_ENUM searchPreference;
		private AdsValue adsValue;
		private ADS_STATUSENUM status;

		#endregion // Private fields
	}
}

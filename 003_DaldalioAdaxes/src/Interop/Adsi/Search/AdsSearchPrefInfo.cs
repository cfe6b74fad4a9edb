/*
 * Holds one search preference with its value and a status, as three fields behind plain get/set
 * properties that store whatever they are given, without checks.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.NonAutomation;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
	/// <summary>
	/// Because of this attribute, serializing an instance also serializes the AdsValue field, so
	/// that type must be serializable whenever the field is non-null.
	/// </summary>
	[Serializable]
	internal class AdsSearchPrefInfo
	{
		private ADM_SEARCHPREF_ENUM searchPreference;
		private AdsValue adsValue;
		private ADS_STATUSENUM status;

		public ADM_SEARCHPREF_ENUM SearchPreference
		{
			get
			{
				return searchPreference;
			}
			set
			{
				searchPreference = value;
			}
		}

		public AdsValue Value
		{
			get
			{
				return adsValue;
			}
			set
			{
				adsValue = value;
			}
		}

		public ADS_STATUSENUM Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}
	}
}

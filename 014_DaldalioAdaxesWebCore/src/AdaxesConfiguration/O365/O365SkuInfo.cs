/*
 * Holds one O365 SKU as a serializable record of its part number, display name, an unavailability
 * flag and the services it includes, all fixed at construction and exposed through getters.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.O365
{
	[Serializable]
	public class O365SkuInfo
	{

		private string skuPartNumber;

		private string displayName;

		private bool isUnavailable;

		private List<O365ServiceInfo> services;

		public string SkuPartNumber
		{
			get
			{
				return skuPartNumber;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public bool IsUnavailable
		{
			get
			{
				return isUnavailable;
			}
		}

		
		public IReadOnlyList<O365ServiceInfo> Services
		{
			get
			{
				// Each call returns a new read-only wrapper over the same stored list.
				return services.AsReadOnly();
			}
		}

		public O365SkuInfo(string skuPartNumber, string displayName, bool isUnavailable, List<O365ServiceInfo> services)
		{
			this.skuPartNumber = skuPartNumber;
			this.displayName = displayName;
			this.isUnavailable = isUnavailable;
			// A null list becomes an empty one, so Services never fails on null. The caller's list
			// is stored as is, so changes the caller makes to it later still show through.
			this.services = (services ?? new List<O365ServiceInfo>());
		}
	}
}

/*
 * Holds one Office 365 license SKU: identifiers, unit counts, an optional display name override,
 * an enabled flag and its service plans. It can be built from values, copied from another SKU, or
 * read from a directory object through AdmO365SkuHelper. SaveToAdmObject writes it back to a
 * directory object. Services are exposed through a read-only wrapper, so callers can't add or
 * remove entries. The Exchange checks read the list of services to ignore from
 * O365ConfigurationSettings on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365Sku
	{
		private readonly Guid skuId;
		private readonly string accountSkuId;
		private readonly string skuPartNumber;
		private readonly int totalUnits;
		private readonly int consumedUnits;
		private readonly string customDisplayName;
		private readonly bool enabled;
		private ReadOnlyCollection<AdmO365Service> services;

		public O365Sku(O365Sku prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			this.skuId = prototype.skuId;
			this.accountSkuId = prototype.accountSkuId;
			this.skuPartNumber = prototype.skuPartNumber;
			this.totalUnits = prototype.totalUnits;
			this.consumedUnits = prototype.consumedUnits;
			this.customDisplayName = prototype.customDisplayName;
			this.enabled = prototype.enabled;
			// Each service is passed to AdmO365Service's constructor, so the copy holds new
			// service objects rather than the prototype's.
			List<AdmO365Service> newServices = new List<AdmO365Service>(prototype.Services.Count);
			foreach (AdmO365Service srv in prototype.Services)
			{
				AdmO365Service newSrv = new AdmO365Service(srv);
				newServices.Add(newSrv);
			}
			this.services = newServices.AsReadOnly();
		}

		public O365Sku(Guid skuId, string accountSkuId, string skuPartNumber, int totalUnits, int consumedUnits, string customDisplayName, bool enabled, IEnumerable<AdmO365Service> services)
		{
			this.skuId = skuId;
			this.accountSkuId = accountSkuId;
			this.skuPartNumber = skuPartNumber;
			this.totalUnits = totalUnits;
			this.consumedUnits = consumedUnits;
			this.customDisplayName = customDisplayName;
			this.enabled = enabled;
			// The input is copied into a new list before wrapping, so later changes to the
			// caller's collection don't show here.
			this.services = new List<AdmO365Service>(services).AsReadOnly();
		}

		public O365Sku(Daldalio.Adaxes.Adsi.IAdmObject admObject)
		{
			string id = AdmO365SkuHelper.GetSkuId(admObject);
			// A missing or empty id leaves skuId as Guid.Empty. A malformed non-empty string makes
			// new Guid throw FormatException.
			if (!String.IsNullOrEmpty(id))
			{
				this.skuId = new Guid(id);
			}

			this.accountSkuId = AdmO365SkuHelper.GetAccountSkuId(admObject);
			this.skuPartNumber = AdmO365SkuHelper.GetSkuPartNumber(admObject);
			this.totalUnits = AdmO365SkuHelper.GetTotalUnits(admObject);
			this.consumedUnits = AdmO365SkuHelper.GetConsumedUnits(admObject);
			this.customDisplayName = AdmO365SkuHelper.GetCustomDisplayName(admObject);
			this.enabled = AdmO365SkuHelper.GetEnabled(admObject);
			// ReadOnlyCollection wraps the list it is given rather than copying it.
			services = new ReadOnlyCollection<AdmO365Service>(AdmO365SkuHelper.GetServicesCore(admObject));
		}

		public Guid SkuId
		{
			get { return skuId; }
		}

		public string AccountSkuId
		{
			get { return accountSkuId; }
		}

		public string SkuPartNumber
		{
			get { return skuPartNumber; }
		}

		public int TotalUnits
		{
			get { return totalUnits; }
		}

		public int ConsumedUnits
		{
			get { return consumedUnits; }
		}

		public bool Enabled
		{
			get { return enabled; }
		}

		public IList<AdmO365Service> Services
		{
			get { return services; }
		}

		public string DisplayName
		{
			get
			{
				// A non-empty custom name wins. Otherwise the name is looked up by SkuPartNumber.
				if (!String.IsNullOrEmpty(customDisplayName))
				{
					return customDisplayName;
				}
				return DefaultDisplayName;
			}
		}

		public string CustomDisplayName
		{
			get { return customDisplayName; }
		}

		public string DefaultDisplayName
		{
			get
			{
				return ServiceDisplayNameProvider.GetServicePlanDisplayName(skuPartNumber);
			}
		}

		public bool HasExchangeService()
		{
			return HasExchangeService(checkEnabledOnlyServices: false);
		}

		/// <summary>
		/// With checkEnabledOnlyServices false, disabled services count too. Returns true at the
		/// first service that matches against the ignore list, and false for an empty list of
		/// services.
		/// </summary>
		public bool HasExchangeService(bool checkEnabledOnlyServices)
		{
			var ignoreList = O365ConfigurationSettings.Instance.IgnoreExchangeServices;

			foreach (AdmO365Service service in this.services)
			{
				if (checkEnabledOnlyServices && !service.Enabled)
				{
					continue;
				}

				if (service.IsExchangeService(ignoreList))
				{
					return true;
				}
			}

			return false;
		}

		#region Saving data to the directory

		/// <summary>
		/// Commits twice: first the core SKU info, then the custom name, enabled flag and services.
		/// A failure in the second SetInfo leaves the first batch already saved.
		/// </summary>
		public void SaveToAdmObject(IAdmObject admObject)
		{
			AdmO365SkuInfoHolder skuInfo = new AdmO365SkuInfoHolder();
			skuInfo.AccountSkuId = this.accountSkuId;
			skuInfo.TotalUnits = this.totalUnits;
			skuInfo.ConsumedUnits = this.consumedUnits;
			skuInfo.SkuId = this.skuId;
			skuInfo.SkuPartNumber = this.skuPartNumber;

			AdmO365SkuHelper.SetSkuInfo(admObject, skuInfo);
			admObject.SetInfo();

			AdmO365SkuHelper.SetCustomDisplayName(admObject, this.customDisplayName);
			AdmO365SkuHelper.SetEnabled(admObject, this.enabled);
			AdmO365SkuHelper.SetServices(admObject, this.services);

			admObject.SetInfo();
		}

		/// <summary>
		/// Passes the resolved DisplayName, so the info carries the default name when no custom one
		/// is set.
		/// </summary>
		public AdmO365SkuInfo ToAdmSkuInfo()
		{
			return new AdmO365SkuInfo(
				this.skuId,
				this.accountSkuId,
				this.skuPartNumber,
				this.totalUnits,
				this.consumedUnits,
				DisplayName);
		}

		#endregion

		#region Working with services

		internal string GetServiceId(string serviceName)
		{
			return GetServiceId(SkuPartNumber, serviceName);
		}

		/// <summary>
		/// Plain concatenation with no separator: "ENTERPRISEPACK" and "EXCHANGE_S_ENTERPRISE" give
		/// "ENTERPRISEPACKEXCHANGE_S_ENTERPRISE". A null part is treated as empty.
		/// </summary>
		internal static string GetServiceId(string skuPartNumber, string serviceName)
		{
			return skuPartNumber + serviceName;
		}

		#endregion
	}
}

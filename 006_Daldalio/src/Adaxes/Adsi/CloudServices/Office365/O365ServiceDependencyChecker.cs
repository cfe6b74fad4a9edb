/*
 * Checks Office 365 license changes against a fixed table of service plan names. Each known plan
 * is mapped either to the service group it belongs to (Exchange, Lync, SharePoint) or to a
 * prerequisite, which is a group or a list of specific plans. CanLicenseWithSkuBeAssigned checks
 * inside one SKU. GetExtendedErrorMessageForAssignLicensesError walks a batch of pending
 * assignments and revocations and returns the first localized error found. Plan names match
 * case-insensitively throughout, plans missing from the table are ignored, and null means no
 * problem was found.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal static class O365ServiceDependencyChecker
	{
		/// <summary>
		/// One table entry. ServiceGroup is the group the plan belongs to. DependOnServiceGroup, or
		/// failing that DependOnServices, is what it needs. Unknown means none.
		/// </summary>
		private class O365ServiceInfo
		{
			private O365ServiceGroup dependOnServiceGroup;
			private string[] dependOnServices;
			private O365ServiceGroup serviceGroup;

			public O365ServiceInfo(O365ServiceGroup serviceGroup, O365ServiceGroup dependOnServiceGroup)
			{
				this.serviceGroup = serviceGroup;
				this.dependOnServiceGroup = dependOnServiceGroup;
			}

			/// <summary>
			/// This form leaves DependOnServiceGroup as Unknown, which makes callers fall back to
			/// the name list.
			/// </summary>
			public O365ServiceInfo(O365ServiceGroup serviceGroup, string[] dependOnServices)
			{
				this.serviceGroup = serviceGroup;
				this.dependOnServiceGroup = O365ServiceGroup.Unknown;
				this.dependOnServices = dependOnServices;
			}

			public O365ServiceGroup DependOnServiceGroup
			{
				get { return dependOnServiceGroup; }
			}

			public string[] DependOnServices
			{
				get { return dependOnServices; }
			}

			public O365ServiceGroup ServiceGroup
			{
				get { return serviceGroup; }
			}
		}

		/// <summary>
		/// Unknown serves both as "belongs to no group" and as "needs no group".
		/// </summary>
		private enum O365ServiceGroup
		{
			Unknown,
			ExchangeOnline,
			LyncOnline,
			SharePointOnline
		}

		/// <summary>
		/// The OrdinalIgnoreCase comparer lets "exchange_s_standard" find the EXCHANGE_S_STANDARD
		/// entry. Every entry fills only one slot: either it has a group and no prerequisite, or a
		/// prerequisite and group Unknown.
		/// </summary>
		private static readonly Dictionary<string, O365ServiceInfo> services = new Dictionary<string, O365ServiceInfo>(StringComparer.OrdinalIgnoreCase){
			{"SHAREPOINTWAC", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.SharePointOnline)},
			{"SHAREPOINT_PROJECT", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.SharePointOnline)},
			{"LOCKBOX_ENTERPRISE", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.ExchangeOnline)},
			{"EXCHANGE_ANALYTICS", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.ExchangeOnline)},
			{"THREAT_INTELLIGENCE", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.ExchangeOnline)},
			{"O365_SB_Relationship_Management", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.ExchangeOnline)},
			{"MICROSOFTBOOKINGS", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.ExchangeOnline)},
			{"MCOEV", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.LyncOnline)},
			{"MCOMEETADV", new O365ServiceInfo(O365ServiceGroup.Unknown, O365ServiceGroup.LyncOnline)},
			{"RMS_S_PREMIUM", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"RMS_S_ENTERPRISE"})},
			{"RMS_S_PREMIUM2", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"RMS_S_PREMIUM"})},
			{"EXCHANGE_S_ARCHIVE_ADDON", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"EXCHANGE_S_STANDARD"})},
			{"INTUNE_SMBIZ", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"INTUNE_A"})},
			{"AAD_PREMIUM_P2", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"AAD_PREMIUM"})},
			{"VISIOONLINE", new O365ServiceInfo(O365ServiceGroup.Unknown, new[]{"SHAREPOINTSTANDARD","SHAREPOINTENTERPRISE","ONEDRIVE_BASIC","ONEDRIVESTANDARD","ONEDRIVEENTERPRISE"})},
			{"SHAREPOINTENTERPRISE", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)},
			{"SHAREPOINTDESKLESS", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)},
			{"SHAREPOINTLITE", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)},
			{"SHAREPOINTENTERPRISE_MIDMARKET", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)},
			{"SHAREPOINTSTANDARD", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)},
			{"SHAREPOINTSTANDARD_EDU", new O365ServiceInfo(O365ServiceGroup.SharePointOnline, O365ServiceGroup.Unknown)}, 
			{"EXCHANGE_L_STANDARD", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"EXCHANGE_S_STANDARD_MIDMARKET", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"EXCHANGE_S_STANDARD", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"EXCHANGE_S_DESKLESS", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"EXCHANGE_S_ENTERPRISE", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"EXCHANGE_S_ARCHIVE", new O365ServiceInfo(O365ServiceGroup.ExchangeOnline, O365ServiceGroup.Unknown)},
			{"MCOLITE", new O365ServiceInfo(O365ServiceGroup.LyncOnline, O365ServiceGroup.Unknown)},
			{"MCOSTANDARD_MIDMARKET", new O365ServiceInfo(O365ServiceGroup.LyncOnline, O365ServiceGroup.Unknown)},
			{"MCOSTANDARD", new O365ServiceInfo(O365ServiceGroup.LyncOnline, O365ServiceGroup.Unknown)}
		};

		/// <summary>
		/// Looks only within the given SKU, so a prerequisite absent from the SKU counts as met.
		/// Returns false with a message at the first enabled service whose prerequisite is present
		/// but disabled.
		/// </summary>
		public static bool CanLicenseWithSkuBeAssigned(O365Sku sku, out string message)
		{
			foreach (AdmO365Service service in sku.Services)
			{
				if (service.Enabled)
				{
					O365ServiceInfo serviceInfo = GetServiceInfo(service.ServiceName);
					if (serviceInfo != null)
					{
						AdmO365Service dependService = null;
						if (serviceInfo.DependOnServiceGroup != O365ServiceGroup.Unknown)
						{
							// GetServiceByGroup returns the first group member in the SKU, enabled
							// or not, and only that member's Enabled flag is checked below.
							dependService = GetServiceByGroup(sku, serviceInfo.DependOnServiceGroup);
						}
						else if (serviceInfo.DependOnServices != null)
						{
							// Takes the first listed name present in the SKU. For example, for
							// VISIOONLINE in a SKU with ONEDRIVE_BASIC but none of the SharePoint
							// plans, ONEDRIVE_BASIC is the one checked.
							foreach (string dependOnServiceName in serviceInfo.DependOnServices)
							{
								dependService = GetServiceByName(sku, dependOnServiceName);
								if (dependService != null)
								{
									break;
								}
							}
						}

						// A null here means no prerequisite was found in the SKU, which is not an
						// error.
						if (dependService != null && !dependService.Enabled)
						{
							message = String.Format(
								CultureInfo.CurrentCulture,
								Office365Strings.ErrorWillAssignLicenseWithoutRequiredServiceTemplate,
								sku.DisplayName,
								service.ServiceDisplayName,
								dependService.ServiceDisplayName);
							return false;
						}
					}
				}
			}

			message = null;
			return true;
		}

		/// <summary>
		/// Matches by table group. Services not in the table never match.
		/// </summary>
		private static AdmO365Service GetServiceByGroup(O365Sku sku, O365ServiceGroup serviceGroup)
		{
			foreach (AdmO365Service service in sku.Services)
			{
				O365ServiceInfo info = GetServiceInfo(service.ServiceName);
				if (info != null && info.ServiceGroup == serviceGroup)
				{
					return service;
				}
			}
			return null;
		}

		private static AdmO365Service GetServiceByName(O365Sku sku, string serviceName)
		{
			foreach (AdmO365Service service in sku.Services)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(serviceName, service.ServiceName))
				{
					return service;
				}
			}
			return null;
		}

		/// <summary>
		/// Visits modifications in collection order and returns the first error found. Entries with
		/// IsBeingAssigned null are not checked themselves, but the helpers still see them as part
		/// of the batch.
		/// </summary>
		public static string GetExtendedErrorMessageForAssignLicensesError(ICollection<O365LicenseAssignmentModification> licenseModifications)
		{
			foreach (O365LicenseAssignmentModification licenseModification in licenseModifications)
			{
				if (licenseModification.IsBeingAssigned != null)
				{
					if (licenseModification.IsBeingAssigned == true)
					{
						string assignLicenseError = GetAssignLicenseError(licenseModification.Sku, licenseModifications);
						if (!String.IsNullOrEmpty(assignLicenseError))
						{
							return assignLicenseError;
						}
					}
					else
					{
						string revokeLicenseError = GetRevokeLicenseError(licenseModification.Sku, licenseModifications);
						if (!String.IsNullOrEmpty(revokeLicenseError))
						{
							return revokeLicenseError;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// For each enabled service of the SKU being assigned, scans every service of every SKU in
		/// the batch, including this SKU and SKUs that won't be assigned. It returns at once on a
		/// duplicate plan or a same-group conflict among services that will be active. After the
		/// scan it reports a group prerequisite that no active service satisfies.
		/// </summary>
		private static string GetAssignLicenseError(O365Sku sku, ICollection<O365LicenseAssignmentModification> licenseModifications)
		{
			foreach (AdmO365Service service in sku.Services)
			{
				if (service.Enabled)
				{
					O365ServiceInfo serviceInfo = GetServiceInfo(service.ServiceName);
					bool dependSatisfied = false;
					HashSet<string> disabledRequiredServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

					foreach (O365LicenseAssignmentModification otherLicenseModification in licenseModifications)
					{
						foreach (AdmO365Service otherService in otherLicenseModification.Sku.Services)
						{
							// Compares by reference, so only the very same service object is
							// skipped. The same plan in another SKU, or another plan in this SKU,
							// is still examined.
							if (service != otherService)
							{
								O365ServiceInfo otherServiceInfo = GetServiceInfo(otherService.ServiceName);

								// The prerequisite is met by any member of the required group that
								// is enabled in a SKU that will be assigned. Members seen before
								// it is met, and not active, are collected by name for the
								// message.
								if (serviceInfo != null
									&& serviceInfo.DependOnServiceGroup != O365ServiceGroup.Unknown
									&& !dependSatisfied
									&& otherServiceInfo != null
									&& otherServiceInfo.ServiceGroup == serviceInfo.DependOnServiceGroup)
								{
									if (otherLicenseModification.WillBeAssigned && otherService.Enabled)
									{
										dependSatisfied = true;
									}
									else
									{
										disabledRequiredServices.Add(otherService.ServiceName);
									}
								}

								// Only services that will be active after the change can clash
								// with this one.
								if (otherLicenseModification.WillBeAssigned && otherService.Enabled)
								{
									// For example, EXCHANGE_S_STANDARD active in two SKUs gives
									// the same-service error naming both SKUs.
									if (StringComparer.OrdinalIgnoreCase.Equals(service.ServiceName, otherService.ServiceName))
									{
										return String.Format(
											CultureInfo.CurrentCulture,
											Office365Strings.ErrorAssignLicenseWithSameServiceTemplate,
											sku.DisplayName,
											otherLicenseModification.Sku.DisplayName,
											service.ServiceDisplayName);
									}

									// Exchange: EF Standard vs EF Enterprise
									// Exchange: M1 Standard vs K1
									// Exchange: E3 vs E4
									// SharePoint: E3 vs E4
									if (serviceInfo != null
										&& serviceInfo.ServiceGroup != O365ServiceGroup.Unknown
										&& otherServiceInfo != null
										&& otherServiceInfo.ServiceGroup != O365ServiceGroup.Unknown
										&& serviceInfo.ServiceGroup == otherServiceInfo.ServiceGroup)
									{
										return String.Format(
											CultureInfo.CurrentCulture,
											Office365Strings.ErrorAssignLicenseWithConflictingServicesTemplate,
											sku.DisplayName,
											otherLicenseModification.Sku.DisplayName,
											service.ServiceDisplayName,
											otherService.ServiceDisplayName);
									}
								}
							}
						}
					}

					// One collected name gives the singular message and several give a list joined
					// with "or". If nothing was collected, no error is raised for this service and
					// the loop moves on.
					if (serviceInfo != null && serviceInfo.DependOnServiceGroup != O365ServiceGroup.Unknown && !dependSatisfied)
					{
						// The set was built with OrdinalIgnoreCase, so a plan seen in several SKUs
						// appears once.
						string[] disabledRequiredServicesArray = disabledRequiredServices.ToArray();
						if (disabledRequiredServicesArray.Length == 1)
						{
							return String.Format(
								CultureInfo.CurrentCulture,
								Office365Strings.ErrorAssignLicenseWithoutRequiredServiceTemplate,
								sku.DisplayName,
								service.ServiceDisplayName,
								ServiceDisplayNameProvider.GetServiceDisplayName(disabledRequiredServicesArray[0]));
						}

						if (disabledRequiredServicesArray.Length > 1)
						{
							return String.Format(
								CultureInfo.CurrentCulture,
								Office365Strings.ErrorAssignLicenseWithoutRequiredServicesTemplate,
								sku.DisplayName,
								service.ServiceDisplayName,
								JoinServiceNamesWithOr(disabledRequiredServicesArray));
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// For each service of the revoked SKU that has a group, enabled or not, this looks through
		/// other SKUs that will be assigned. It seeks an enabled service that needs that group, and
		/// an enabled service of the same group. It errors only when a dependent is found and no
		/// same-group service remains.
		/// </summary>
		private static string GetRevokeLicenseError(O365Sku sku, ICollection<O365LicenseAssignmentModification> licenseModifications)
		{
			foreach (AdmO365Service service in sku.Services)
			{
				O365ServiceInfo serviceInfo = GetServiceInfo(service.ServiceName);
				if (serviceInfo != null && serviceInfo.ServiceGroup != O365ServiceGroup.Unknown)
				{
					bool satisfied = false;
					O365Sku batchSku = null;
					AdmO365Service batchSrv = null;

					foreach (O365LicenseAssignmentModification assignmentModification in licenseModifications)
					{
						// sku is the sku itself to be revoked
						if (StringComparer.OrdinalIgnoreCase.Equals(sku.SkuPartNumber, assignmentModification.Sku.SkuPartNumber))
						{
							continue;
						}

						if (assignmentModification.WillBeAssigned)
						{
							foreach (AdmO365Service batchService in assignmentModification.Sku.Services)
							{
								if (batchService.Enabled)
								{
									O365ServiceInfo batchServiceInfo = GetServiceInfo(batchService.ServiceName);
									if (batchServiceInfo != null)
									{
										// Only the first dependent found is kept for the message.
										// Dependents have group Unknown and this service's group
										// is known, so the two branches can't both match one
										// service.
										if (serviceInfo.ServiceGroup == batchServiceInfo.DependOnServiceGroup)
										{
											if (batchSrv == null)
											{
												batchSrv = batchService;
												batchSku = assignmentModification.Sku;
											}
										}
										else if (serviceInfo.ServiceGroup == batchServiceInfo.ServiceGroup)
										{
											// A remaining same-group service keeps the group
											// available. The break leaves the services loop and
											// the check below leaves the batch loop. For example,
											// revoking SHAREPOINTSTANDARD while another assigned
											// SKU keeps SHAREPOINTWAC and no other SharePoint plan
											// gives the error.
											satisfied = true;
											break;
										}
									}
								}
							}

							if (satisfied)
							{
								break;
							}
						}
					}

					if (!satisfied && batchSrv != null && batchSku != null)
					{
						return String.Format(
							CultureInfo.CurrentCulture,
							Office365Strings.ErrorRevokeLicenseWithRequiredServiceTemplate,
							sku.DisplayName,
							service.ServiceDisplayName,
							batchSrv.ServiceDisplayName,
							batchSku.DisplayName);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null for plans not in the table. A null name makes the dictionary throw
		/// ArgumentNullException.
		/// </summary>
		private static O365ServiceInfo GetServiceInfo(string serviceName)
		{
			O365ServiceInfo info;
			if (!services.TryGetValue(serviceName, out info))
			{
				return null;
			}

			return info;
		}

		/// <summary>
		/// Needs at least one element; the only caller passes two or more. All but the last are
		/// joined with ", " and combined with the last through Strings.OrTemplate. For example, [A,
		/// B, C] feeds "A, B" and "C" (as display names) into the template.
		/// </summary>
		private static string JoinServiceNamesWithOr(string[] disabledRequiredServices)
		{
			var result = new StringBuilder();
			for (int i = 0; i < disabledRequiredServices.Length - 1; i++)
			{
				if (i > 0)
				{
					result.Append(", ");
				}
				result.Append(ServiceDisplayNameProvider.GetServiceDisplayName(disabledRequiredServices[i]));
			}

			string lastDisabledRequiredService = ServiceDisplayNameProvider.GetServiceDisplayName(
				disabledRequiredServices[disabledRequiredServices.Length - 1]);

			return String.Format(
				CultureInfo.CurrentCulture,
				Strings.OrTemplate,
				result,
				lastDisabledRequiredService);
		}
	}
}

/*
 * Pairs a service plan with its provisioning status, each stored through its own converter. The
 * nested plan goes through a single-valued property set converter, so it is carried as one
 * PSObject. The status goes through an enum converter. A public multi-valued converter lets a
 * containing set, such as the account SKU details, carry a sequence of these records.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class ServiceStatusPropertySet : PSPropertySet
	{
		/// <summary>
		/// Multi-valued: converting out yields an object[] of PSObjects, and converting in yields a
		/// ServiceStatusPropertySet[].
		/// </summary>
		public static readonly PropertySetPSPropertyConverter<ServiceStatusPropertySet> ServiceStatusMultiValuedConverter =
			new PropertySetPSPropertyConverter<ServiceStatusPropertySet>(isMultiValued: true);

		private static readonly PropertySetPSPropertyConverter<ServicePlanPropertySet> ServicePlanConverter =
			new PropertySetPSPropertyConverter<ServicePlanPropertySet>(isMultiValued: false);

		/// <summary>
		/// Built with an extra argument of 0, which the domain status converter does not receive.
		/// </summary>
		private static readonly EnumPSPropertyConverter ProvisioningStatusConverter =
			new EnumPSPropertyConverter(typeof(ProvisioningStatus), 0);

		
		public ServiceStatusPropertySet()
		{
			// The plan property takes the single-valued converter, so ServicePlan reads back one
			// ServicePlanPropertySet.
			Properties.Add(ServicePlanName, new PSProperty(ServicePlanName, ServicePlanConverter));
			Properties.Add(ProvisioningStatusName, new PSProperty(ProvisioningStatusName, ProvisioningStatusConverter));
		}

		public ServiceStatusPropertySet(
			ServicePlanPropertySet servicePlan,
			ProvisioningStatus provisioningStatus) : this()
		{
			Properties[ServicePlanName].Value = servicePlan;
			Properties[ProvisioningStatusName].Value = provisioningStatus;
			MarkAllPropertiesAsUnmodified();
		}


		public ServicePlanPropertySet ServicePlan
		{
			get { return Properties[ServicePlanName].GetValueAs<ServicePlanPropertySet>(); }
		}

		public ProvisioningStatus ProvisioningStatus
		{
			get { return Properties[ProvisioningStatusName].GetValueAs<ProvisioningStatus>(); }
		}


		private const string ServicePlanName = "ServicePlan";
		private const string ProvisioningStatusName = "ProvisioningStatus";
	}
}

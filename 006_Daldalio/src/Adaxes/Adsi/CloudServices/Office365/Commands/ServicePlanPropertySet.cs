/*
 * Describes a service plan by its name, id and target class, registered and filled like the other
 * property sets here. It also derives IsAutoAssignable from the target class.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class ServicePlanPropertySet : PSPropertySet
	{
		public ServicePlanPropertySet()
		{
			Properties.Add(ServiceNameName, new PSProperty(ServiceNameName, StringPSPropertyConverter.Instance));
			Properties.Add(ServicePlanIdName, new PSProperty(ServicePlanIdName));
			Properties.Add(TargetClassName, new PSProperty(TargetClassName, StringPSPropertyConverter.Instance));
		}

		public ServicePlanPropertySet(
			string serviceName,
			Guid servicePlanId,
			string targetClass) : this()
		{
			Properties[ServiceNameName].Value = serviceName;
			Properties[ServicePlanIdName].Value = servicePlanId;
			Properties[TargetClassName].Value = targetClass;
			MarkAllPropertiesAsUnmodified();
		}


		public string ServiceName
		{
			get { return Properties[ServiceNameName].GetValueAs<string>(); }
		}

		public Guid ServicePlanId
		{
			get { return Properties[ServicePlanIdName].GetValueAs<Guid>(); }
		}

		public string TargetClass
		{
			get { return Properties[TargetClassName].GetValueAs<string>(); }
		}

		/// <summary>
		/// True unless TargetClass equals "User" ignoring case: "user" gives false and "Company"
		/// gives true. A null class also gives true, because the comparer treats null as unequal to
		/// "User".
		/// </summary>
		public bool IsAutoAssignable
		{
			get { return !System.StringComparer.OrdinalIgnoreCase.Equals(TargetClass, "User"); }
		}


		private const string ServiceNameName = "ServiceName";
		private const string ServicePlanIdName = "ServicePlanId";
		private const string TargetClassName = "TargetClass";
	}
}

/*
 * Marks a class for RegisterServicesViaAttributes; omitted arguments mean no explicit service and
 * a per-dependency scope, and a class may carry several of these attributes.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Utils.DI
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class ServiceRegistrationAttribute : Attribute
	{
		private readonly Type service;
		private Type componentCloseType;
		private readonly ServiceRegistrationScope scope;

		public ServiceRegistrationAttribute() 
			: this(null, ServiceRegistrationScope.PerDependency)
		{
		}

		public ServiceRegistrationAttribute(ServiceRegistrationScope scope) 
			: this(null, scope)
		{
		}

		public ServiceRegistrationAttribute(Type service) 
			: this(service, ServiceRegistrationScope.PerDependency)
		{
		}

		public ServiceRegistrationAttribute(Type service, 
			ServiceRegistrationScope scope)
		{
			this.service = service;
			this.scope = scope;
		}

		public Type Service => service;

		public ServiceRegistrationScope Scope => scope;

		/// <summary>
		/// Set only as a named argument, because no constructor takes it; unlike the other fields
		/// it is not readonly.
		/// </summary>
		public Type ComponentCloseType
		{
			get => componentCloseType;
			set => componentCloseType = value;
		}
	}
}

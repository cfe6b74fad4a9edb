/*
 * Registers each loadable class of an assembly that carries ServiceRegistrationAttribute, with one
 * Autofac registration per attribute, so a class can be exposed under several services or scopes.
 * Each attribute's service, optional component type and scope drive its registration.
 */
using System;
using System.Reflection;
using Autofac;
using Autofac.Util;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Utils.DI
{
	public static class ContainerBuilderExtensions
	{
		public static void RegisterServicesViaAttributes(
			this ContainerBuilder builder, Assembly assembly)
		{
			if (builder == null)
				throw new ArgumentNullException(nameof(builder));
			if (assembly == null)
				throw new ArgumentNullException(nameof(assembly));

			// GetLoadableTypes skips types that fail to load instead of aborting the scan.
			foreach (var attributedType in assembly.GetLoadableTypes())
			{
				if (!attributedType.IsClass)
					continue;

				var attributes = attributedType.GetCustomAttributes(
					typeof(ServiceRegistrationAttribute), false);
				if (attributes.Length == 0)
					continue;

				foreach (ServiceRegistrationAttribute attribute in attributes)
				{
					// When ComponentCloseType is set, it is registered in place of the attributed
					// class.
					var componentType = 
						attribute.ComponentCloseType ?? attributedType;
					var registration = builder.RegisterType(componentType);

					// Without a service type, the component is registered only as its own type.
					if (attribute.Service != null)
						registration = registration.As(attribute.Service);

					switch (attribute.Scope)
					{
						case ServiceRegistrationScope.PerDependency:
							registration.InstancePerDependency();
							break;
						case ServiceRegistrationScope.SingleInstance:
							registration.SingleInstance();
							break;
						case ServiceRegistrationScope.PerLifetimeScope:
							registration.InstancePerLifetimeScope();
							break;
						// An undefined scope value stops the whole registration pass.
						default:
							throw new NotSupportedException();
					}
				}
			}
		}
	}
}

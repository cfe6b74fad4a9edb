using System;
using System.Collections.Generic;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
	/// <summary>
	/// RootDSE descriptor. Its properties are the RootDSE attributes under their own names; any
	/// other requested attribute is read as an unknown property.
	/// </summary>
	internal class ADRootDseTypeDescriptor : ADEntityTypeDescriptor
	{
		public override Type ADEntityType => typeof(ADRootDse);

		protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
		{
			base.AddProperties(container);
			var defaultNamingContext = new ADPropertyDescriptor(ADRootDse.DefaultNamingContextPropertyName, typeof(string),
				new StringPropertyValueProcessor("defaultNamingContext"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[defaultNamingContext.PropertyName] = defaultNamingContext;
			var dnsHostName = new ADPropertyDescriptor(ADRootDse.DnsHostNamePropertyName, typeof(string),
				new StringPropertyValueProcessor("dnsHostName"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[dnsHostName.PropertyName] = dnsHostName;
			// A server holds several naming contexts, so the values always come back as an array.
			var namingContexts = new ADPropertyDescriptor(ADRootDse.NamingContextsPropertyName, typeof(string),
				new StringPropertyValueProcessor("namingContexts"),
				ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.ForceReturnMultiValues);
			container[namingContexts.PropertyName] = namingContexts;
		}
	}
}

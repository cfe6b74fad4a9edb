using System.Linq;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// The RootDSE of a directory server; its properties keep the names of the RootDSE attributes.
	/// </summary>
	[TypeDescriptor(typeof(ADRootDseTypeDescriptor))]
	public class ADRootDse : ADEntity
	{
		public ADRootDse()
		{
		}

		public ADRootDse(ADEntity source)
			: base(source)
		{
		}

		public string DefaultNamingContext
		{
			get { return (string)GetPropertyValue(DefaultNamingContextPropertyName); }
		}

		public string DnsHostName
		{
			get { return (string)GetPropertyValue(DnsHostNamePropertyName); }
		}

		/// <summary>
		/// Empty, not null, when the server returned no naming contexts.
		/// </summary>
		public string[] NamingContexts
		{
			get
			{
				var values = GetPropertyValue(NamingContextsPropertyName) as System.Collections.IEnumerable;
				return values == null ? new string[0] : values.Cast<object>().Select(v => (string)v).ToArray();
			}
		}

		internal const string DefaultNamingContextPropertyName = "defaultNamingContext";
		internal const string DnsHostNamePropertyName = "dnsHostName";
		internal const string NamingContextsPropertyName = "namingContexts";
	}
}

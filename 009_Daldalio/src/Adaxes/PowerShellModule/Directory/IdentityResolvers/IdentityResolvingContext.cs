using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Contains information aggregated while resolving object identity.
	/// </summary>
	internal class IdentityResolvingContext
	{
		private readonly AdsConnection connection;
		private readonly ADEntityTypeDescriptor typeDescriptor;
		/// <summary>
		/// Starts empty and is never replaced; callers add the properties they need to this same
		/// list.
		/// </summary>
		private readonly List<string> properties = new List<string>();
		private readonly object identity;
		/// <summary>
		/// Null means no partition was given. This also selects which error message
		/// IdentityResolvingException produces.
		/// </summary>
		private string partition;
		/// <summary>
		/// Defaults to false until a caller sets it.
		/// </summary>
		private bool canUseGlobalSearch;

		public IdentityResolvingContext(
			AdsConnection connection,
			object identity,
			ADEntityTypeDescriptor typeDescriptor)
		{
			this.connection = connection;
			this.typeDescriptor = typeDescriptor;

			// Unwrap the PSObject so that resolvers' type checks (Guid, string,
			// SecurityIdentifier) see the underlying value and not the wrapper.
			PSObject wrapper = identity as PSObject;
			if (wrapper != null)
			{
				identity = wrapper.BaseObject;
			}

			this.identity = identity;
		}

		/// <summary>
		/// Gets related connection object.
		/// </summary>
		public AdsConnection Connection
		{
			get { return connection; }
		}

		/// <summary>
		/// Gets identity used for resolving.
		/// </summary>
		public object Identity
		{
			get { return identity; }
		}

		/// <summary>
		/// Gets list of properties that are required by caller.
		/// </summary>
		public List<string> Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Gets or sets partition where object is searched for.
		/// Can be <see langword="null"/>.
		/// </summary>
		public string Partition
		{
			get { return partition; }
			set { partition = value; }
		}

		/// <summary>
		/// Gets type descriptor of object being resolved.
		/// </summary>
		public ADEntityTypeDescriptor TypeDescriptor
		{
			get { return typeDescriptor; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether catalog
		/// searching can be used for identity resolving.
		/// </summary>
		public bool CanUseGlobalSearch
		{
			get { return canUseGlobalSearch; }
			set { canUseGlobalSearch = value; }
		}
	}
}

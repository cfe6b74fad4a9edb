/*
 * Collects the options a TypeNameBinder reads at construction: assemblies to qualify, an optional
 * allow list, and extra blacklisted types. Each fluent method returns this instance.
 */
using System.Collections.Generic;
using System.Reflection;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	public class TypeNameBinderParams
	{
		private readonly List<AssemblyName> assembliesToQualify = new List<AssemblyName>();
		private readonly List<TypeFullName> blacklistedTypes = new List<TypeFullName>();
		private List<AssemblyName>? allowedAssemblies;

		public TypeNameBinderParams AddToBeQualified(params AssemblyName[] names)
		{
			ExceptionHelper.ThrowIfNull(names, nameof(names));

			foreach (AssemblyName name in names)
			{
				// Names without a version are dropped silently, so only versioned names reach the
				// binder's qualification map.
				if (name.Version == null)
				{
					continue;
				}

				this.assembliesToQualify.Add(name);
			}
			return this;
		}

		public TypeNameBinderParams AddToAllowed(params AssemblyName[] names)
		{
			ExceptionHelper.ThrowIfNull(names, nameof(names));

			// The first call creates the list, which switches the binder from allowing every
			// assembly to allowing only the listed ones; a call with no names still does this.
			if (this.allowedAssemblies == null)
			{
				this.allowedAssemblies = new List<AssemblyName>();
			}

			this.allowedAssemblies.AddRange(names);
			return this;
		}

		public TypeNameBinderParams AddSystemCoreToAllowed()
		{
			return this.AddToAllowed(
				new AssemblyName("System.Core, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
		}

		public TypeNameBinderParams AddBlacklistedTypes(params TypeFullName[] names)
		{
			ExceptionHelper.ThrowIfNull(names, nameof(names));

			this.blacklistedTypes.AddRange(names);
			return this;
		}

		/// <summary>
		/// These getters return the internal lists themselves, not copies.
		/// </summary>
		internal IList<AssemblyName> GetAssembliesToQualify()
		{
			return this.assembliesToQualify;
		}

		internal IList<AssemblyName>? GetAllowedAssemblies()
		{
			return this.allowedAssemblies;
		}

		internal IList<TypeFullName> GetBlacklistedTypes()
		{
			return this.blacklistedTypes;
		}
	}
}

/*
 * Resolves serialized type and assembly names to Types under rules fixed at construction: an
 * optional assembly allow list, a map that redirects assemblies to a registered full name, and a
 * type blacklist. BindToType checks the allow list first, then calls Type.GetType with private
 * resolvers. ResolveAssembly rechecks and redirects the assembly name, and ResolveType rejects
 * blacklisted types. Successful results are cached by type name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	public class TypeNameBinder : ITypeNameBinder
	{
		/// <summary>
		/// Keyed by type name only; a cache hit also needs the stored assembly name to match the
		/// request, ignoring version.
		/// </summary>
		private readonly ConcurrentDictionary<string, CachedType> resolvedTypes = new ConcurrentDictionary<string, CachedType>();

		private readonly Dictionary<AssemblyName, AssemblyName> qualifiedAssemblies = new Dictionary<AssemblyName, AssemblyName>(AssemblyNameEqualityComparer.IgnoreVersion);
		private readonly HashSet<TypeFullName> blacklistedTypes = new HashSet<TypeFullName>(TypeFullName.PartialComparer);
		/// <summary>
		/// Null means there is no allow list, so every assembly passes IsAssemblyAllowed.
		/// </summary>
		private HashSet<AssemblyName>? allowedAssemblies;

		public TypeNameBinder(TypeNameBinderParams parameters)
		{
			ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));

			// Qualified assemblies are set up first because InitAllowedAssemblies adds their names
			// to the allow list.
			this.InitQualifiedAssemblies(parameters.GetAssembliesToQualify());
			this.InitAllowedAssemblies(parameters.GetAllowedAssemblies());
			this.InitBlacklistedTypes(parameters.GetBlacklistedTypes());
		}

		public bool IsInBlackList(string typeName, AssemblyName? assemblyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(typeName, nameof(typeName));

			return this.blacklistedTypes.Contains(new TypeFullName(typeName, assemblyName));
		}

		public Type? BindToType(string typeName, AssemblyName? assemblyName, bool suppressException)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(typeName, nameof(typeName));

			if (assemblyName == null)
			{
				assemblyName = TypeFullName.CoreLibAssemblyNameSafe;
			}

			// A cached Type skips the allow-list check; the list never changes after construction,
			// so the Type passed it when it was cached.
			if (this.resolvedTypes.TryGetValue(typeName, out CachedType cachedType)
				&& AssemblyNameEqualityComparer.IgnoreVersion.Equals(assemblyName, cachedType.AssemblyName))
			{
				return cachedType.Type;
			}

			// With suppressException true every failure returns null; otherwise a disallowed
			// assembly throws UnsafeDeserializationException and load errors propagate.
			if (!this.IsAssemblyAllowed(assemblyName))
			{
				if (suppressException)
				{
					return null;
				}
				else
				{
					throw UnsafeDeserializationException.CreateFor(typeName);
				}
			}

			try
			{
				Type? type = Type.GetType(
					$"{typeName}, {assemblyName}",
					assemblyResolver: this.ResolveAssembly,
					typeResolver: this.ResolveType,
					throwOnError: !suppressException);

				if (type != null)
				{
					// TryAdd keeps the first entry, so a type name later resolved from a different
					// assembly is returned but not cached.
					this.resolvedTypes.TryAdd(typeName, new CachedType(type, assemblyName));
				}

				return type;
			}
			catch (Exception)
			{
				if (suppressException)
				{
					return null;
				}

				throw;
			}
		}

		private void InitQualifiedAssemblies(IList<AssemblyName> names)
		{
			var remotingAssemblyName = Assembly.GetExecutingAssembly().GetName();

			// The executing assembly maps to itself. Later entries use the indexer, so a duplicate
			// (ignoring version) replaces the earlier entry instead of throwing.
			this.qualifiedAssemblies.Add(remotingAssemblyName, remotingAssemblyName);

			foreach (AssemblyName name in names)
			{
				this.qualifiedAssemblies[name] = name;
			}
		}

		private void InitAllowedAssemblies(IList<AssemblyName>? names)
		{
			if (names == null)
				return;

			this.allowedAssemblies = new HashSet<AssemblyName>(AssemblyNameEqualityComparer.IgnoreVersion);
			// Even an empty non-null list turns on allow-list mode, leaving only qualified
			// assemblies and the core library permitted.
			this.allowedAssemblies.UnionWith(names);
			this.allowedAssemblies.UnionWith(this.qualifiedAssemblies.Keys);
		}

		private void InitBlacklistedTypes(IList<TypeFullName> names)
		{
			this.blacklistedTypes.UnionWith(new[]
			{
				new TypeFullName("System.Management.Automation.PSObject", "System.Management.Automation, Version=3.0.0.0"),
				new TypeFullName("System.Workflow.ComponentModel.Serialization.ActivitySurrogateSelector+ObjectSurrogate+ObjectSerializedRef", "System.Workflow.ComponentModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"),
			});
			// Matching uses PartialComparer, so the versions written above do not limit which
			// versions are blocked.
			this.blacklistedTypes.UnionWith(names);
		}

		private Assembly? ResolveAssembly(AssemblyName assemblyName)
		{
			if (!this.IsAssemblyAllowed(assemblyName))
			{
				return null;
			}

			Assembly? assembly;
			if (TypeFullName.IsCoreLibAssemblyName(assemblyName))
			{
				// Either core library name loads the running core library, so a type named against
				// mscorlib resolves in System.Private.CoreLib, and the other way round.
				assemblyName = TypeFullName.CoreLibAssemblyNameSafe;
			}
			else if (this.qualifiedAssemblies.TryGetValue(assemblyName, out AssemblyName correctAssemblyName))
			{
				assemblyName = correctAssemblyName;
			}

			try
			{
				assembly = Assembly.Load(assemblyName);
			}
			catch (FileLoadException)
			{
				// A versioned name gets a second try by simple name below; an unversioned name has
				// nothing to relax, so it fails at once.
				if (assemblyName.Version == null)
				{
					return null;
				}

				assembly = null;
			}
			catch (FileNotFoundException)
			{
				if (assemblyName.Version == null)
				{
					return null;
				}

				assembly = null;
			}

			if (assembly == null)
			{
				// Try to load only by name
				try
				{
					assembly = Assembly.Load(assemblyName.Name!);
				}
				catch (Exception)
				{
					return null;
				}
			}

			return assembly;
		}

		private Type? ResolveType(Assembly assembly, string typeName, bool ignoreCase)
		{
			if (assembly == null)
			{
				assembly = typeof(object).Assembly;
			}

			var typeFullName = new TypeFullName(typeName, assembly.GetName());
			if (this.blacklistedTypes.Contains(typeFullName))
			{
				return null;
			}

			return assembly.GetType(typeName, throwOnError: false, ignoreCase: ignoreCase);
		}

		private bool IsAssemblyAllowed(AssemblyName assemblyName)
		{
			if (this.allowedAssemblies == null)
			{
				return true;
			}

			// Core library names pass even when an allow list is set.
			return TypeFullName.IsCoreLibAssemblyName(assemblyName) || this.allowedAssemblies.Contains(assemblyName);
		}

		private readonly struct CachedType
		{
			public CachedType(Type type, AssemblyName assemblyName)
			{
				this.Type = type;
				this.AssemblyName = assemblyName;
			}

			public Type Type { get; }

			public AssemblyName AssemblyName { get; }
		}
	}
}

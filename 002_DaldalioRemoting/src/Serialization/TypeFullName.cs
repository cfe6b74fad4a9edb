/*
 * Identifies a type by its name and an optional assembly name. Equality and hashing compare type
 * names case-insensitively and assembly names ignoring version. PartialComparer loosens this to
 * the type name plus the simple assembly name, and the static helpers recognize the two core
 * library names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Serialization
{
	public class TypeFullName : IEquatable<TypeFullName>
	{
		/// <summary>
		/// Core library names for .NET and .NET Framework; they are compared ignoring version, so
		/// any version of either one matches.
		/// </summary>
		private static readonly AssemblyName netCoreLibAssemblyName = new AssemblyName("System.Private.CoreLib, Culture=neutral, PublicKeyToken=7cec85d7bea7798e");
		private static readonly AssemblyName frameworkCoreLibraryAssemblyName = new AssemblyName("mscorlib, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		public static readonly IEqualityComparer<TypeFullName> PartialComparer = new PartialEqualityComparer();

		public TypeFullName(string typeName, AssemblyName? assemblyName)
		{
			ExceptionHelper.ThrowIfNull(typeName, nameof(typeName));

			this.TypeName = typeName;
			this.AssemblyName = assemblyName;
		}

		public TypeFullName(string typeName, string? assemblyName)
		{
			ExceptionHelper.ThrowIfNull(typeName, nameof(typeName));

			this.TypeName = typeName;
			// A null or empty assembly string leaves AssemblyName null rather than being parsed.
			if (!string.IsNullOrEmpty(assemblyName))
			{
				this.AssemblyName = new AssemblyName(assemblyName);
			}
		}

		public string TypeName { get; }

		public AssemblyName? AssemblyName { get; }

		/// <summary>
		/// Read from the running core library on each access, so it names System.Private.CoreLib or
		/// mscorlib depending on the runtime.
		/// </summary>
		public static AssemblyName CoreLibAssemblyNameSafe => typeof(object).Assembly.GetName();

		public static bool IsCoreLibAssemblyName(AssemblyName? assemblyName)
		{
			// A missing assembly name counts as the core library, which matches how BindToType
			// defaults a null name.
			if (assemblyName == null)
			{
				return true;
			}

			if (AssemblyNameEqualityComparer.IgnoreVersion.Equals(assemblyName, netCoreLibAssemblyName)
				|| AssemblyNameEqualityComparer.IgnoreVersion.Equals(assemblyName, frameworkCoreLibraryAssemblyName))
			{
				return true;
			}

			return false;
		}

		public bool Equals(TypeFullName? other)
		{
			return other != null
				&& StringComparer.OrdinalIgnoreCase.Equals(other.TypeName, this.TypeName)
				&& AssemblyNameEqualityComparer.IgnoreVersion.Equals(other.AssemblyName, this.AssemblyName);
		}

		public override int GetHashCode()
		{
			// Mixes the same parts that Equals compares, so equal values hash alike; a null
			// AssemblyName adds nothing to the hash.
			int hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(this.TypeName) * 397;
			if (this.AssemblyName != null)
			{
				hashCode ^= AssemblyNameEqualityComparer.IgnoreVersion.GetHashCode(this.AssemblyName);
			}

			return hashCode;
		}

		public override bool Equals(object? obj)
		{
			return (obj is TypeFullName name && this.Equals(name));
		}

		private class PartialEqualityComparer : EqualityComparer<TypeFullName>
		{
			public override bool Equals(TypeFullName? x, TypeFullName? y)
			{
				if (ReferenceEquals(x, y))
				{
					return true;
				}

				if (x == null || y == null)
				{
					return false;
				}

				var comparer = StringComparer.OrdinalIgnoreCase;
				if (comparer.Equals(x.TypeName, y.TypeName))
				{
					// Only simple names are compared, so version, culture and public key token are
					// ignored; two null assembly names match.
					return comparer.Equals(x.AssemblyName?.Name, y.AssemblyName?.Name);
				}

				return false;
			}

			public override int GetHashCode(TypeFullName obj)
			{
				ExceptionHelper.ThrowIfNull(obj, nameof(obj));

				var comparer = StringComparer.OrdinalIgnoreCase;
				int code = comparer.GetHashCode(obj.TypeName) * 397;
				if (obj.AssemblyName != null)
				{
					code ^= comparer.GetHashCode(obj.AssemblyName.Name);
				}

				return code;
			}
		}
	}
}

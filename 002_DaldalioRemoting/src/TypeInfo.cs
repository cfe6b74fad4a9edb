using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting
{
	/// <summary>
	/// The public interfaces a remote object offers; a proxy for it implements all of them.
	/// On the wire each interface travels as a type name and an assembly name. The receiver
	/// resolves them through the type name binder of the remoting context and drops those it
	/// cannot resolve, so an object may offer interfaces the receiver does not know.
	/// </summary>
	[Serializable]
	public sealed class TypeInfo : ISerializable
	{
		private const string fieldNameTypeNames = "TypeNames";
		private const string fieldNameAssemblyNames = "AssemblyNames";

		private readonly Type[] interfaces;

		private TypeInfo(Type[] interfaces)
		{
			this.interfaces = interfaces;
		}

		private TypeInfo(SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(info, nameof(info));

			var typeNames = (string[])info.GetValue(fieldNameTypeNames, typeof(string[]));
			var assemblyNames = (string[])info.GetValue(fieldNameAssemblyNames, typeof(string[]));
			var typeNameBinder = (context.Context as IMessageSerializationContext)?.TypeNameBinder;

			var resolved = new List<Type>(typeNames.Length);
			for (int i = 0; i < typeNames.Length; i++)
			{
				var type = ResolveType(typeNames[i], assemblyNames[i], typeNameBinder);
				if (type != null)
					resolved.Add(type);
			}
			interfaces = resolved.ToArray();
		}

		/// <summary>
		/// The interfaces, each one once.
		/// </summary>
		public IReadOnlyList<Type> Interfaces => interfaces;

		/// <summary>
		/// For an interface: the interface and the interfaces it inherits. For a class: the public
		/// interfaces it implements.
		/// </summary>
		public static TypeInfo GetForType(Type type)
		{
			ExceptionHelper.ThrowIfNull(type, nameof(type));

			IEnumerable<Type> candidates = type.GetInterfaces();
			if (type.IsInterface)
				candidates = new[] { type }.Concat(candidates);

			return new TypeInfo(candidates
				.Where(t => t.IsVisible && t != typeof(IServiceProxy))
				.Distinct()
				.ToArray());
		}

		/// <summary>
		/// Returns this instance when <paramref name="other"/> adds no interface; otherwise a new
		/// instance with the interfaces of both.
		/// </summary>
		public TypeInfo MergeWith(TypeInfo other)
		{
			ExceptionHelper.ThrowIfNull(other, nameof(other));

			var added = other.interfaces.Where(t => !interfaces.Contains(t)).ToArray();
			if (added.Length == 0)
				return this;
			return new TypeInfo(interfaces.Concat(added).ToArray());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			ExceptionHelper.ThrowIfNull(info, nameof(info));

			info.AddValue(fieldNameTypeNames, interfaces.Select(t => t.FullName).ToArray());
			info.AddValue(fieldNameAssemblyNames, interfaces.Select(t => t.Assembly.FullName).ToArray());
		}

		private static Type ResolveType(string typeName, string assemblyName, ITypeNameBinder typeNameBinder)
		{
			if (typeNameBinder != null)
			{
				return typeNameBinder.BindToType(typeName,
					string.IsNullOrEmpty(assemblyName) ? null : new AssemblyName(assemblyName),
					suppressException: true);
			}
			return Type.GetType(typeName + ", " + assemblyName, throwOnError: false);
		}
	}
}

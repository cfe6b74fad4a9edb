using System;
using System.Reflection;
using Daldalio.Remoting.Utils;
using SerializationBinder = Daldalio.Serialization.SerializationBinder;

namespace Daldalio.Remoting.Serialization.Binary
{
	/// <summary>
	/// Binder that lets only the types an <see cref="ITypeNameBinder"/> accepts be deserialized.
	/// A binder it wraps is asked first; a type that binder names is used as it is.
	/// </summary>
	internal sealed class SafeSerializationBinder : SerializationBinder
	{
		private readonly ITypeNameBinder typeNameBinder;
		private readonly SerializationBinder? nextBinder;

		public SafeSerializationBinder(ITypeNameBinder typeNameBinder, SerializationBinder? nextBinder = null)
		{
			ExceptionHelper.ThrowIfNull(typeNameBinder, nameof(typeNameBinder));

			this.typeNameBinder = typeNameBinder;
			this.nextBinder = nextBinder;
		}

		/// <summary>
		/// Throws <see cref="UnsafeDeserializationException"/> for a type from an assembly that is
		/// not allowed and <see cref="TypeLoadException"/> for a type that is not found or is
		/// blacklisted.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			var type = nextBinder?.BindToType(assemblyName, typeName);
			if (type != null)
				return type;

			return typeNameBinder.BindToType(typeName,
				string.IsNullOrEmpty(assemblyName) ? null : new AssemblyName(assemblyName),
				suppressException: false)!;
		}
	}
}

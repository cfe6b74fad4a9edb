using System;

namespace Daldalio.Serialization
{
	/// <summary>
	/// Chooses the type to create for a serialized type name.
	/// </summary>
	public abstract class SerializationBinder
	{
		/// <summary>
		/// Returns the type to create, or <c>null</c> to let the formatter resolve the name itself.
		/// </summary>
		public abstract Type BindToType(string assemblyName, string typeName);
	}
}

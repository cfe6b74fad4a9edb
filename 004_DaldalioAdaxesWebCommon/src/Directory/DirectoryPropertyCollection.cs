using System;
using System.Runtime.Serialization;
using System.Security;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Collection of directory object properties.
	/// </summary>
	[Serializable]
	public class DirectoryPropertyCollection : System.Collections.Generic.Dictionary<string, object[]>
	{
		/// <summary>
		/// Constructs an empty collection.
		/// </summary>
		public DirectoryPropertyCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Deserialization constructor for this class.
		/// </summary>
		/// <param name="info">An object that holds all the data needed to serialize or deserialize the current instance.</param>
		/// <param name="context">A <see cref="System.Runtime.Serialization.StreamingContext"/> object that contains information about the source or destination of a transmitted stream.</param>
		protected DirectoryPropertyCollection(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Tryies to get value of the specified prperty.
		/// </summary>
		/// <typeparam name="T">Required value type. Expected to be either primitive value (byte, int; bool, string, DateTime; arrays) or Sid or Guid values.</typeparam>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">Vaue corresponding to the first value of the property, or default(T) if specified property does not exist or has no values.</param>
		/// <returns>true if and only if requested property exists and has at least one value; otherwise - false.</returns>
		/// <exception cref="System.ArgumentNullException">The <paramref name="propertyName"/> is null or empty.</exception>
		/// <exception cref="System.InvalidCastException">The value of specified property can not be cast to <typeparamref name="T"/> type.</exception>
		/// <exception cref="System.NullReferenceException">The <typeparamref name="T"/> type is a value type and the value of specified property is null.</exception>
		/// <exception cref="System.Security.SecurityException">The caller of this method does not have the permission to the value of specified property.</exception>
		public bool TryGetFirstValue<T>(string propertyName, out T value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			object[] propertyValues;
			// A missing property and a property with no values both return false with default(T).
			if (!this.TryGetValue(propertyName, out propertyValues) || propertyValues.Length == 0)
			{
				value = default(T);
				return false;
			}
			// A direct cast with no conversion: the stored type must match T exactly, apart from
			// boxing. For example, a stored int read as long throws InvalidCastException.
			value = (T)propertyValues[0];
			return true;
		}
	}
}

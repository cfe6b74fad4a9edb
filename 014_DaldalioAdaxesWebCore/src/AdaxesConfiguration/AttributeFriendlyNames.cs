/*
 * Holds the display names for one attribute. These are a required attribute name, an optional
 * generic friendly name, and a read-only map of names specific to particular object types. The map
 * is never null, even when no map is passed in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public class AttributeFriendlyNames
	{
		private readonly string name;
		/// <summary>
		/// May be null, since the constructor only checks name.
		/// </summary>
		private readonly string genericFriendlyName;
		private readonly ReadOnlyDictionary<string, string> objectTypeSpecificNames;

		public AttributeFriendlyNames(string name, string genericFriendlyName, IDictionary<string, string> objectTypeSpecificNames)
		{
			ExceptionHelper.ThrowIfNull(name, nameof(name));

			this.name = name;
			this.genericFriendlyName = genericFriendlyName;
			// A null map becomes an empty read-only wrapper. ReadOnlyDictionary wraps the passed
			// dictionary without copying it, so changes the caller makes afterwards remain
			// visible.
			this.objectTypeSpecificNames = new ReadOnlyDictionary<string, string>(objectTypeSpecificNames ?? new Dictionary<string, string>());
		}

		public string Name
		{
			get { return name; }
		}

		public string GenericFriendlyName
		{
			get { return genericFriendlyName; }
		}

		public ReadOnlyDictionary<string, string> ObjectTypeSpecificNames
		{
			get { return objectTypeSpecificNames; }
		}
	}
}

/*
 * Maps a DSML core element name to the .NET type that represents it, so a marshaller can choose
 * which type to deserialize an open-content element into. Resolve first checks the namespace and
 * then looks the local name up in a static table that is built once, lazily, under a lock. Unknown
 * names or other namespaces give null rather than an exception, which lets other resolvers be
 * tried.
 */
using System;
using System.Collections.Generic;

using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;

	public class DsmlOceObjectTypeResolver : ObjectTypeResolver
	{
		#region Static fields
		public const string DsmlCoreNamespaceUri = "urn:oasis:names:tc:DSML:2:0:core";
		public const string AttrElementName = "attr";
		public const string AttributesElementName = "attributes";
		public const string FilterElementName = "filter";
		public const string ModificationElementName = "modification";

		private static readonly object objectTypeMapSyncRoot = new object();
		/// <summary>
		/// Built on the first read of ObjectTypeMap and shared by all instances afterwards.
		/// </summary>
		private static Dictionary<string, Type> objectTypeMap;
		#endregion

		#region Overriden ObjecTypeResolver members
		public override Type Resolve(string name, string namespaceUri)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(namespaceUri, "namespaceUri");

			// The namespace is matched case-insensitively, unlike the element name, which the
			// ordinal table matches case-sensitively.
			if (!StringComparer.OrdinalIgnoreCase.Equals(namespaceUri, DsmlCoreNamespaceUri))
				return null;

			Type type;
			if (ObjectTypeMap.TryGetValue(name, out type))
				return type;

			return null;
		}
		#endregion

		#region Static methods and properties
		private static Dictionary<string, Type> ObjectTypeMap
		{
			get
			{
				// Double-checked locking: the unlocked test skips the lock once the table exists,
				// and the second test inside the lock stops two threads that both saw null from
				// each building it.
				if (objectTypeMap == null)
				{
					lock (objectTypeMapSyncRoot)
					{
						if (objectTypeMap == null)
							objectTypeMap = CreateObjectTypeMap();
					}
				}

				return objectTypeMap;
			}
		}

		private static Dictionary<string, Type> CreateObjectTypeMap()
		{
			// Four entries: "attr", "modification", "filter" and "attributes"; any other name,
			// such as "Attr", resolves to null.
			return
				new Dictionary<string, Type>(StringComparer.Ordinal)
				{
					{ AttrElementName, typeof(DsmlAttribute) },
					{ ModificationElementName, typeof(DsmlModification) },
					{ FilterElementName, typeof(Filter) },
					{ AttributesElementName, typeof(AttributeDescriptions) }
				};
		}
		#endregion
	}
}

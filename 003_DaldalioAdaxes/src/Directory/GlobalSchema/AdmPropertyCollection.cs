/*
 * Exposes all attribute types of a directory schema as an ADSI collection of AdmProperty wrappers,
 * resolving names through AdmServiceSchema.GetAttributeType. CreateInstance instead builds a
 * collection over a given subset of attributes. That subset holds either property objects or plain
 * OID or GUID strings.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmPropertyCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.SchemaItemsCollection
{
	private readonly global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema;
	public AdmPropertyCollection( global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema)
	{
		if (schema == null)
		{
			throw new global::System.ArgumentNullException("schema");
		}
		this.schema = schema;
	}

	public override int Count
	{
		get
		{
			return this.schema.AttributeTypes.Count;
		}
	}

	public override object GetObject( string itemName)
	{
		global::Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmProperty(global::Daldalio.Adaxes.Adsi.AdmServiceSchema.GetAttributeType(this.schema, itemName, false));
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmPropertyEnumerator(this.schema.AttributeTypes);
	}

	/// <summary>
	/// Items are keyed by OID using the default ordinal, case-sensitive comparer, and the first
	/// attribute with a given OID wins. So an input listing only one attribute, but twice, yields a
	/// single entry and a Count of one.
	/// </summary>
	internal static  global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection CreateInstance( global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema,  global::System.Collections.Generic.ICollection<global::Daldalio.Adaxes.Directory.Schema.AttributeType> collection,  ResultKind resultKind)
	{
		// ResultKind.Object keeps the attribute types themselves and wraps them in an
		// AdmPropertyCustomCollection bound to the schema.
		if (resultKind == ResultKind.Object)
		{
			global::System.Collections.Generic.IDictionary<string, global::Daldalio.Adaxes.Directory.Schema.AttributeType> elements = new global::System.Collections.Generic.Dictionary<string, global::Daldalio.Adaxes.Directory.Schema.AttributeType>(collection.Count);
			foreach ( global::Daldalio.Adaxes.Directory.Schema.AttributeType item in collection)
			{
				if (!elements.ContainsKey(item.Oid))
				{
					elements.Add(item.Oid, item);
				}
			}
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmPropertyCustomCollection(schema, elements);
		}
		else
		{
			global::System.Collections.Generic.IDictionary<string, object> elements = new global::System.Collections.Generic.Dictionary<string, object>(collection.Count);
			foreach ( global::Daldalio.Adaxes.Directory.Schema.AttributeType item2 in collection)
			{
				if (!elements.ContainsKey(item2.Oid))
				{
					// ResultKind.Oid stores the OID as the value, and any other kind stores the
					// schema GUID in braced B format. In both cases the result is an AdsCollection
					// keyed by OID.
					if (resultKind == ResultKind.Oid)
					{
						elements.Add(item2.Oid, item2.Oid);
					}
					else
					{
						elements.Add(item2.Oid, item2.Guid.ToString("B"));
					}
				}
			}
			return new global::Daldalio.Adaxes.Adsi.AdsCollection(elements);
		}
	}

}

}

/*
 * Restricts the property collection to a caller-supplied dictionary of attribute types, so Count,
 * lookup and enumeration ignore the rest of the schema.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmPropertyCustomCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.AdmPropertyCollection
{
	private readonly global::System.Collections.Generic.IDictionary<string, global::Daldalio.Adaxes.Directory.Schema.AttributeType> elements;
	public AdmPropertyCustomCollection( global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema,  global::System.Collections.Generic.IDictionary<string, global::Daldalio.Adaxes.Directory.Schema.AttributeType> elements) : base(schema)
	{
		if (elements == null)
		{
			throw new global::System.ArgumentNullException("elements");
		}
		this.elements = elements;
	}

	public override int Count
	{
		get
		{
			return this.elements.Count;
		}
	}

	public override object GetObject( string itemName)
	{
		global::Daldalio.Adaxes.Directory.Schema.AttributeType element;
		// Lookup is by exact key in the dictionary's comparer. When CreateInstance built the
		// dictionary the keys are OIDs, so a name the base collection would resolve is not found
		// here and raises a COM exception built from a fixed error code.
		if (this.elements.TryGetValue(itemName, out element))
		{
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmProperty(element);
		}
		else
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463164).CreateException();
		}
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmPropertyEnumerator(this.elements.Values);
	}

}

}

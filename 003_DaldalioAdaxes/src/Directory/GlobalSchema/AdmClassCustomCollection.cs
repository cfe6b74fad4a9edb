/*
 * Narrows the class collection to a caller-supplied dictionary of object classes, keeping the
 * schema only as context for each AdmClass. Count, lookup and enumeration all read the dictionary,
 * so schema classes outside it are neither counted nor found.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmClassCustomCollection : global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClassCollection
{
	private readonly global::System.Collections.Generic.IDictionary<string, global::Daldalio.Adaxes.Directory.Schema.ObjectClass> elements;
	public AdmClassCustomCollection( global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema,  global::System.Collections.Generic.IDictionary<string, global::Daldalio.Adaxes.Directory.Schema.ObjectClass> elements) : base(schema)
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
		global::Daldalio.Adaxes.Directory.Schema.ObjectClass element;
		// The lookup uses the dictionary's own key comparer and has no null-or-empty check. A
		// missing key raises a COM exception built from a fixed error code.
		if (this.elements.TryGetValue(itemName, out element))
		{
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass(element, base.NtdsSchema);
		}
		else
		{
			throw new global::Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463164).CreateException();
		}
	}

	public override global::System.Collections.IEnumerator GetEnumerator()
	{
		return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClassEnumerator(this.elements.Values, base.NtdsSchema);
	}

}

}

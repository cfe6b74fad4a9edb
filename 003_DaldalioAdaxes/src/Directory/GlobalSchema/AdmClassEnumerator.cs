/*
 * Walks a sequence of object classes and hands each one out as a new AdmClass bound to the given
 * schema. MoveNext and Reset pass straight through to the wrapped generic enumerator.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmClassEnumerator : global::System.Collections.IEnumerator
{
	private readonly global::System.Collections.Generic.IEnumerator<global::Daldalio.Adaxes.Directory.Schema.ObjectClass> enumerator;
	private readonly global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema;
	public AdmClassEnumerator( global::System.Collections.Generic.IEnumerable<global::Daldalio.Adaxes.Directory.Schema.ObjectClass> collection,  global::Daldalio.Adaxes.Directory.Schema.IDirectorySchema schema)
	{
		if (collection == null)
		{
			throw new global::System.ArgumentNullException("collection");
		}
		if (schema == null)
		{
			throw new global::System.ArgumentNullException("schema");
		}
		this.enumerator = collection.GetEnumerator();
		this.schema = schema;
	}

	public bool MoveNext()
	{
		return this.enumerator.MoveNext();
	}

	public void Reset()
	{
		this.enumerator.Reset();
	}

	public object Current
	{
		get
		{
			// A new wrapper is built on every read, so two reads at the same position return
			// distinct objects over the same class.
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmClass(this.enumerator.Current, this.schema);
		}
	}

}

}

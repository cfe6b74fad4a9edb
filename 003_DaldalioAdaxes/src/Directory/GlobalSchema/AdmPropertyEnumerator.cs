/*
 * Turns each attribute type of a sequence into a new AdmProperty on every read of Current, with
 * MoveNext and Reset passed through to the wrapped enumerator. AdmPropertyCollection and its
 * custom subclass both enumerate through it.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmPropertyEnumerator : global::System.Collections.IEnumerator
{
	private readonly global::System.Collections.Generic.IEnumerator<global::Daldalio.Adaxes.Directory.Schema.AttributeType> enumerator;
	public AdmPropertyEnumerator( global::System.Collections.Generic.IEnumerable<global::Daldalio.Adaxes.Directory.Schema.AttributeType> collection)
	{
		if (collection == null)
		{
			throw new global::System.ArgumentNullException("collection");
		}
		this.enumerator = collection.GetEnumerator();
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
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmProperty(this.enumerator.Current);
		}
	}

}

}

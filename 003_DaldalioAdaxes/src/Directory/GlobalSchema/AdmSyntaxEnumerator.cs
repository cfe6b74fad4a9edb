/*
 * Yields each syntax of a sequence as a new AdmSyntax, built afresh on every read of Current.
 * MoveNext and Reset go straight to the wrapped enumerator, following the order of the list that
 * AdmSyntaxCollection passes in.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmSyntaxEnumerator : global::System.Collections.IEnumerator
{
	private readonly global::System.Collections.Generic.IEnumerator<global::Daldalio.Adaxes.Directory.Schema.Syntax> enumerator;
	public AdmSyntaxEnumerator( global::System.Collections.Generic.IEnumerable<global::Daldalio.Adaxes.Directory.Schema.Syntax> collection)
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
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmSyntax(this.enumerator.Current);
		}
	}

}

}

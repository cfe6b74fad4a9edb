/*
 * Yields each matching rule of a sequence as a freshly built AdmMatchingRule. MoveNext and Reset
 * delegate to the wrapped enumerator, and every read of Current creates a new wrapper for the
 * current element.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal class AdmMatchingRuleEnumerator : global::System.Collections.IEnumerator
{
	private readonly global::System.Collections.Generic.IEnumerator<global::Daldalio.Adaxes.Directory.Schema.MatchingRule> enumerator;
	public AdmMatchingRuleEnumerator( global::System.Collections.Generic.IEnumerable<global::Daldalio.Adaxes.Directory.Schema.MatchingRule> collection)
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
			return new global::Daldalio.Adaxes.Directory.GlobalSchema.AdmMatchingRule(this.enumerator.Current);
		}
	}

}

}

/*
 * Base for the schema collections: subclasses supply Count, GetObject and GetEnumerator. Add,
 * Remove and CopyTo throw NotImplementedException, which leaves the collections read-only through
 * this interface.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal abstract class SchemaItemsCollection :  global::Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IADsCollection,  global::System.Collections.IEnumerable,  global::System.Collections.ICollection
{
	public abstract global::System.Collections.IEnumerator GetEnumerator();

	public abstract int Count
	{
		get;
	}

	public abstract object GetObject(string itemName);

	public void Add(string itemName,  object itemToAdd)
	{
		throw new global::System.NotImplementedException();
	}

	public void Remove(string itemToBeRemoved)
	{
		throw new global::System.NotImplementedException();
	}

	public void CopyTo( global::System.Array array,  int index)
	{
		throw new global::System.NotImplementedException();
	}

	/// <summary>
	/// SyncRoot is the collection itself and IsSynchronized is false, so callers that need locking
	/// must lock on the instance.
	/// </summary>
	public object SyncRoot
	{
		get
		{
			return this;
		}
	}

	public bool IsSynchronized
	{
		get
		{
			return false;
		}
	}

}

}

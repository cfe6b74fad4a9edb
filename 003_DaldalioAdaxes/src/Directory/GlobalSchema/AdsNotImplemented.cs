/*
 * Supplies a throwing implementation of the whole IADs interface, so the schema wrappers only
 * implement the members they can answer. Every property and method here throws
 * NotImplementedException.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{

internal abstract class AdsNotImplemented :  global::Daldalio.Adaxes.Interop.Adsi.IADs
{
	/// <summary>
	/// Name is the only virtual member, so a subclass can answer it, as AdmProperty does. Class,
	/// GUID, ADsPath and the rest are not virtual, so subclasses cannot override them.
	/// </summary>
	public virtual string Name
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string Class
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string GUID
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string ADsPath
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string Parent
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	public string Schema
	{
		get
		{
			throw new global::System.NotImplementedException();
		}
	}

	/// <summary>
	/// Because GetInfo and SetInfo throw, these wrappers cannot be loaded or saved through the IADs
	/// calls.
	/// </summary>
	public void GetInfo()
	{
		throw new global::System.NotImplementedException();
	}

	public void SetInfo()
	{
		throw new global::System.NotImplementedException();
	}

	public object Get(string nameArg)
	{
		throw new global::System.NotImplementedException();
	}

	public void Put( string nameArg,  object propertyArg)
	{
		throw new global::System.NotImplementedException();
	}

	public object GetEx(string nameArg)
	{
		throw new global::System.NotImplementedException();
	}

	public void PutEx( global::Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM controlCodeArg,  string nameArg,  object propertyArg)
	{
		throw new global::System.NotImplementedException();
	}

	public void GetInfoEx( object propsArg,  int reservedArg)
	{
		throw new global::System.NotImplementedException();
	}

}

}

using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Adsi.Utils;

/// <summary>
///  Represents an enumerable object that supports simple iteration over a collection
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
public class AdsMembers : Remoting.AdmMarshalByRefObject, IADsMembers, System.Collections.Generic.IEnumerable<IAdmTop>
{
	/// <summary>
	/// COM error returned when the attribute has no value; Count treats it as an empty collection
	/// rather than a failure.
	/// </summary>
	private const int PropertyNotSetErrorCode = -2147463155;

	private readonly IAdmObject container;
	private string[] objectTypes;
	private int? itemCount;
	private readonly string propertyName;

	/// <summary>
	/// Initializes a new instance of the <see cref="AdsMembers"/> class.
	/// </summary>
	/// <param name="container">Adm object instance</param>
	/// <param name="propertyName">Property name</param>
	/// <exception cref="ArgumentNullException">If one of the passed parameters is not initialized.</exception>
	public AdsMembers(IAdmObject container, string propertyName)
	{
		ExceptionHelper.ThrowIfNull(container, "container");
		ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
		
		this.propertyName = propertyName;
		this.container = container;
	}

	/// <summary>
	/// Gets the number of objects in the collection.
	/// Read-only. 
	/// </summary>
    /// <exception cref="COMException">-2147463155 Property is not set.</exception>
	public int Count
	{
		get
		{
			// The count is cached on first read and never refreshed, so later changes to the
			// container are not reflected.
			if ( !this.itemCount.HasValue )
			{
				try
				{
					// Reads every value of the attribute (including ranged retrieval) only to
					// count them.
					this.itemCount = AdsiHelper.GetRangeValue<object>(this.container, this.propertyName).Length;
				}
				catch ( System.Runtime.InteropServices.COMException ex )
				{
					if (ex.ErrorCode != PropertyNotSetErrorCode)
						throw;

					this.itemCount = 0;
				}
			}
			return this.itemCount.Value;
		}
	}

	/// <summary>
	/// Gets or sets the object type filter.
	/// Read/Write
	/// </summary>
	/// <value>Value can be an object of any COM-compatible type, such as an object or array of objects, or an empty VARIANT object.</value>
	public object Filter
	{
		get { return AdsiConvert.ToObject<string>(this.objectTypes); }
		// Setting the filter does not reset the cached count, which ignores the filter anyway.
		set { this.objectTypes = AdsiConvert.ToArray<string>(value); }
	}

	/// <summary>
	/// Returns enumerator to iterate collection
	/// </summary>
	/// <returns>Returns an enumerator.</returns>
	/// <exception cref="COMException">Some error occurs.</exception>
	public IEnumerator GetEnumerator()
	{
		// Page size is taken from the container's own ADSI option so enumeration pages the same
		// way the container does.
		var searcher = Search.DirectorySearcherBuilder.Default(this.container.ObjectInfo.ClientContext, this.container.Pipelined, this.container.ObjectInfo.Path)
			.AttributeScope(this.propertyName)
	        .PageSize((int)((IADsObjectOptions)this.container).GetOption(ADS_OPTION_ENUM.ADS_OPTION_PAGE_SIZE))
            .DNRecover(new AdmObjectDNRecover(this.container))
		    .Criteria(this.objectTypes.IsNullOrEmpty()
                          ? null
                          : new Directory.Criteria.Criteria()
                                .AddTypes(this.objectTypes))
            .Build();

        return new SearchResultEnumerator(searcher, searcher.ClientContext, searcher.Pipelined);
    }

    IEnumerator<IAdmTop> System.Collections.Generic.IEnumerable<IAdmTop>.GetEnumerator()
	{
		// This cast holds only while SearchResultEnumerator also implements IEnumerator<IAdmTop>.
		return (IEnumerator<IAdmTop>)this.GetEnumerator();
	}
}

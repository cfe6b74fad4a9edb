/*
 * Holds one search result row: an ADs path, a read-only name, an object type and a deleted flag.
 * Its properties are enumerable through IEnumerable and can be reached by name or by index.
 * Properties go in as IAdmSearchResultProperty objects through Add or PutProperty, or as a name,
 * ADSTYPEENUM type and values through AddEx, and come out by name with Remove. Clone returns a new
 * IAdmSearchResult and takes a clonePathAndValuesArg flag.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;


namespace Daldalio.Adaxes.Interop.Adsi.Search
{
	/// <summary>
	/// Interface for holding search result.
	/// </summary>
	[ComVisible(true)]  
	[Guid("D4AB3BD0-ED4F-4bae-99F2-1ACE7D46453E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSearchResult : IEnumerable
	{
        string AdsPath { get; set; }

		string Name { get; }

		string ObjectType{ get;}

		bool IsDeleted { get; }
		
		int Count { get; }

		IAdmSearchResultProperty GetPropertyByName([In] string propNameArg);
			
		IAdmSearchResultProperty GetPropertyByIndex([In] int indexArg);

		void Add([In] IAdmSearchResultProperty propertyArg);

        void AddEx(string propertyNameArg, Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM propertyTypeArg, object propertyValuesArg);

		void Remove([In] string propNameArg);

		void PutProperty([In] IAdmSearchResultProperty propertyArg);

        /// <summary>
        /// Takes the wanted property names and a flag about Adaxes-calculated properties.
        /// </summary>
        void AddEmptyValuesForNonExistingProperties(string[] propertyNamesArg, bool skipAdaxesCalculatedPropertiesArg);

        bool ContainsProperty(string propertyNameArg);

        IAdmSearchResult Clone(bool clonePathAndValuesArg);
  	}
}

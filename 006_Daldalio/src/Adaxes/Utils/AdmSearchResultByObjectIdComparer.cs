/*
 * Orders search results by the raw bytes of their adm-ObjectID property, through one shared
 * instance.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Utils
{
	internal class AdmSearchResultByObjectIdComparer : Comparer<AdmSearchResult>
	{
		private static readonly AdmSearchResultByObjectIdComparer instance =
			new AdmSearchResultByObjectIdComparer();
		public static AdmSearchResultByObjectIdComparer Instance
		{
			get { return instance; }
		}

		public override int Compare( AdmSearchResult x, AdmSearchResult y )
		{
			// The same reference, including two nulls, compares equal, and a null result sorts
			// before any non-null one.
			if( x == y )
				return 0;
			if( x == null )
				return -1;
			if( y == null )
				return 1;

			byte[] xValue = (byte[])AdmSearchResult.ExtractValue( x, "adm-ObjectID" );
			byte[] yValue = (byte[])AdmSearchResult.ExtractValue( y, "adm-ObjectID" );

			return ByteArrayComparer.Default.Compare( xValue, yValue );
		}
	}
}

using System.Collections;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	public abstract class AdaxesVirtualColumn
	{
		/// <summary>
		/// Gets a title of the column.
		/// </summary>
		public abstract string ColumnTitle { get; }

		/// <summary>
		/// Gets a type of values of the column.
		/// </summary>
		public abstract SyntaxType Syntax { get; }

		/// <summary>
		/// Gets properties to load to calculate this column.
		/// </summary>
		/// <returns>An array of property names.</returns>
		public abstract string[] GetPropertiesToLoad();

		/// <summary>
		/// Gets a value of the cell.
		/// </summary>
		/// <param name="searchResult">The search result.</param>
		/// <param name="context">The service's context.</param>
		/// <returns>A value of the cell.</returns>
		public abstract object GetRawValue(IAdmSearchResult searchResult, IAdmServiceContext context);

		/// <summary>
		/// Gets a group of the value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="objectType">The view's object type.</param>
		/// <returns>The group of the value, or null if the value does not
		/// belong to any group or the column does not support grouping.</returns>
		public abstract ColumnValueGroup? GetGroupForValue(object value, string objectType);

		/// <summary>
		/// Gets the comparer for values.
		/// </summary>
		/// <value>The comparer for values.</value>
		public virtual IComparer ValueComparer {
			// Null means the column supplies no comparer of its own.
			get { return null; }
		}

		/// <summary>
		/// Formats the specified value as string.
		/// </summary>
		/// <param name="value">The value to format.</param>
		/// <returns>The value formatted as string. Null if the value cannot be
		/// formatted using custom logic.</returns>
		public virtual string FormatValue(object value)
		{
			// Null tells callers to use default formatting.
			return null;
		}

		/// <summary>
		/// Returns the DN from the distinguishedName property when it is present, or else from an
		/// ADsPath in DN form; returns null otherwise.
		/// </summary>
		internal static string GetDnFromSearchResult(IAdmSearchResult searchResult)
		{
			if (searchResult == null) {
				return null;
			}

			if (searchResult.ContainsProperty("distinguishedName")) {
				// A present property with no values falls through to the ADsPath route, not to
				// null.
				var dn = (object[])searchResult.GetPropertyByName("distinguishedName").Values;
				if (dn != null && dn.Length > 0) {
					return (string)dn[0];
				}
			}

			var adsPath = searchResult.AdsPath;
			if (!string.IsNullOrEmpty(adsPath)) {
				var adsPathStruct = new AdsPath(adsPath);
				// ADsPath forms other than DN give null rather than a guessed name.
				if (adsPathStruct.PathType == AdsPathType.DN) {
					return adsPathStruct.DN;
				}
			}

			return null;
		}
	}
}

using System;
using System.Globalization;

using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Implements logic for converting data items into string identifiers.
	/// </summary>
	public class DataItemIdentityConverter
	{
		/// <summary>
		/// Shared stateless instance; callers do not need their own.
		/// </summary>
		static readonly DataItemIdentityConverter defaultConverter = new DataItemIdentityConverter();

		/// <summary>
		/// Gets a default converter.
		/// </summary>
		/// <value>An instance of <see cref="DataItemIdentityConverter"/> class.</value>
		public static DataItemIdentityConverter DefaultConverter
		{
			get
			{
				return defaultConverter;
			}
		}

		/// <summary>
		/// Gets a string identifier for the specified data item.
		/// </summary>
		/// <param name="dataItem">The data item.</param>
		/// <returns>String identifier.</returns>
		/// <exception cref="ArgumentNullException"><para><paramref name="dataItem"/> is a <see langword="null"/> reference.</para></exception>
		public virtual string GetIdentificationString(object dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}

			// Only stable while the item's hash code is stable, and ordinary objects get a
			// different one for each instance, so subclasses override this for items rebuilt
			// across requests.
			return dataItem.GetHashCode().ToString(CultureInfo.CurrentCulture);
		}
	}
}

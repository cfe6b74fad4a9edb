/*
 * A grid row is identified by a key and holds field values looked up without regard to case. The
 * protected constructor leaves both null until a derived class calls Init.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	using System;
	using System.Collections.Generic;

	public class GridViewRowDataItem
	{
		private string key;
		private Dictionary<string, object> values;

		protected GridViewRowDataItem()
		{
		}

		public GridViewRowDataItem(string key)
		{
			this.Init(key);
		}

		public string Key
		{
			get
			{
				return this.key;
			}
		}

		public IDictionary<string, object> Values
		{
			get
			{
				return this.values;
			}
		}

		/// <summary>
		/// A null key throws; every call also replaces the values dictionary with a new, empty one.
		/// </summary>
		protected void Init(string keyArg)
		{
			if (keyArg == null)
			{
				throw new ArgumentNullException("keyArg");
			}

			this.key = keyArg;
			this.values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}
	}
}

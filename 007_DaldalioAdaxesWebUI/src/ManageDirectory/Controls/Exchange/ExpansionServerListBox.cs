using System;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Lists all Microsoft Exchange expansion servers.
	/// </summary>
	public class ExpansionServerListBox : ExchangeConfigObjectListBox
	{
		#region Overrides

		/// <summary>
		/// Get the callback server method name to retrieve the items.
		/// </summary>
		protected override string CallbackOperationName
		{
			// Must match the server callback operation that returns the expansion server items.
			get { return "LoadExpansionServers"; }
		}

		/// <summary>
		/// Adds columns for an Exchange expansion server list view
		/// except for those already added in the base method.
		/// </summary>
		protected override void AddColumns ()
		{
			// The base columns come first, so the version column is placed after them.
			base.AddColumns();

			ListBoxColumn versionColumn = new ListBoxColumn("version", 
				global::Resources.ManageDirectoryStrings.Version, 1);
			Columns.Add(versionColumn);
		}
		#endregion
	}
}

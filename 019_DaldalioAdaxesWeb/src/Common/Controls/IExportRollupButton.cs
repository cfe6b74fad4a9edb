/*
 * Rollup button that declares an Export event with ExportEventArgs and holds a directory object
 * type and a title.
 */
using Daldalio.Adaxes.Web.Export;
using System;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IExportRollupButton

	public interface IExportRollupButton : IRollupButton
	{
		event EventHandler<ExportEventArgs> Export;

		string DirectoryObjectType { get; set; }
		string Title { get; set; }
	}

	#endregion
}

/*
 * Defines a report: display text, an options control, setup of a directory grid view, and report
 * state saved to and restored from a string.
 */
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	public interface IReport
	{
		string Description { get; }
		string Name { get; }
		string OptionsSpecificDescription { get; }
		Control OptionsControl { get; }
		bool RequireSearchInParameter { get; }

		void InitDirectoryGridView(IDirectoryGridView gridView);
		void LoadState(string state);
		string SaveState();
	}
}

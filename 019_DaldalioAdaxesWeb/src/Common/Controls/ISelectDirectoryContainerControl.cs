/*
 * Control for picking a directory container in either a tree or a list, as chosen by Mode. It
 * keeps separate custom search roots for each mode, holds a search filter, a base path and the
 * selected path, and declares ContainerSelected and Cancelled events.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// TreeView is 0, the default value.
	/// </summary>
	public enum SelectDirectoryContainerMode
	{
		TreeView,
		ListView
	}

	#region ISelectDirectoryContainerControl

	public interface ISelectDirectoryContainerControl : IControl
	{
		event EventHandler ContainerSelected;
		event EventHandler Cancelled;

		bool AutoStartSearch { get; set; }
		string[] TreeViewCustomSearchRootPaths { get; set; }
		string[] ListViewCustomSearchRootPaths { get; set; }
		bool CanCustomSearchRootBeSelected { get; set; }
		SelectDirectoryContainerMode Mode { get; set; }
		string CustomSearchFilter { get; set; }
		string SearchBaseObjectPath { get; set; }
		string SelectedContainerPath { get; set; }
		string SelectContainerConfirmation { get; set; }
		string SelectObjectButtonText { get; set; }
		bool ShowOUOnly { get; set; }
		string Title { get; set; }
	}

	#endregion
}

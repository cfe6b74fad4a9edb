/*
 * Control for searching and selecting directory objects. It declares a SearchFilterBuild event
 * with SearchFilterBuildEventArgs, plus ObjectsSelected and Cancelled events. Options cover
 * multiple selection, search roots and domains, auto-start, button and confirmation text, the
 * footer, and which property names are serialized to the client side. The selection is read from
 * the read-only ObjectSelection.
 */
using System;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Common.UserControls
{
	#region ISelectDirectoryObjectControl

	public interface ISelectDirectoryObjectControl : IControl
	{
		event EventHandler<SearchFilterBuildEventArgs> SearchFilterBuild;
		event EventHandler ObjectsSelected;
		event EventHandler Cancelled;

		bool AllowMultipleSelection { get; set; }
		bool AllowSearchInAllDomains { get; set; }
		string[] AllowedSearchRootNodePaths { get; set; }
		bool AutoStartSearch { get; set; }
		bool DisplayOnlyBindableDomains { get; set; }
		DirectoryObjectSelection ObjectSelection { get;  }
		string[] PropertyNamesSerializedToClientSide { get; set; }
		bool RetrieveWellKnownSidsObject { get; set; }
		string SelectObjectButtonText { get; set; }
		string SelectObjectConfirmation { get; set; }
		string SearchBaseObjectPath { get; set; }
        string Title { get; set; }
		bool IsFooterPanelVisible { get; set; }
		bool DomainRootIsRootDse { get; set; }
    }

    #endregion
}

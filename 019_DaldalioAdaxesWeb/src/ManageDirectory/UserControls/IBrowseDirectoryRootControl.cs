/*
 * View for the directory browse root, with two panes: managed forests and business units. For each
 * pane the presenter sets a count label, repeater visibility and an empty-state panel (with
 * settable text for the business unit one), and binds the list to display: forests, business unit
 * containers or business units.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IBrowseDirectoryRootControl : IView
	{
        bool ActiveDirectoryPaneVisible { get; set; }
        bool BusinessUnitPaneVisible { get; set; }
        string DomainCountLabelText { get; set; }
        bool ForestRepeaterVisible { get; set; }
        bool NoDomainsPanelVisible { get; set; }

        string BusinessUnitCountLabelText { get; set; }
        bool BusinessUnitContainerRepeaterVisible { get; set; }
        bool BusinessUnitRepeaterVisible { get; set; }
        bool NoBusinessUnitPanelVisible { get; set; }
        string NoBusinessUnitPanelText { get; set; }

        void DataBindForests(IList<ManagedForest> forests);
        void DataBindBusinessUnitContainers(IList<DirectoryObjectInfo> containers);
        void DataBindBusinessUnits(IList<DirectoryObjectInfo> businessUnits);
    }
}

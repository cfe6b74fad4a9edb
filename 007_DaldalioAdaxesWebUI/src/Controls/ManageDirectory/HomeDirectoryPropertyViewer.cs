/*
 * Displays a user's home folder in a details view. It requests homeDrive and homeDirectory, then
 * DataBindChildren reads both from the snapshot property list and renders one label. The label
 * holds the bare path when no drive is set, or the path and drive combined through the
 * HomeDirTempllate resource. Nothing is rendered when homeDirectory is empty, even if a drive is
 * set.
 */
using Daldalio.Adaxes.Web.ManageDirectory;
using AdsiInterop = Daldalio.Adaxes.Interop.Adsi;
using AdsiCache = Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI.WebControls;
using System.Globalization;
using Res = Resources.Strings;
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class HomeDirectoryPropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			propertyNames.Add("homeDrive");
			propertyNames.Add("homeDirectory");
		}

        protected override void DataBindChildren()
		{
			// Cleared before the early return so that an earlier value does not linger once the
			// directory is empty.
			PropertyValuesCell.Controls.Clear();
			AdsiCache.IAdmPropertyList propertyList = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;
			string homeDirectory = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "homeDirectory");
			string homeDrive = AdsiHelper.GetSinglePropertyValue<string>(propertyList, "homeDrive");

			//if there is no home directory:
			if (string.IsNullOrEmpty(homeDirectory))
			{
				return;
			}

			Label homeDirectoryLabel = new Label();

			// With a drive set, the template is formatted in the current culture with
			// homeDirectory as argument 0 and homeDrive as argument 1.
			if (string.IsNullOrEmpty(homeDrive))
			{
				//no drive letter:
				homeDirectoryLabel.Text = homeDirectory;
			}
			else
			{
				//if there is drive letter, show using home directory template
				homeDirectoryLabel.Text = string.Format(CultureInfo.CurrentCulture,
					Res.HomeDirTempllate, homeDirectory, homeDrive);
			}

			PropertyValuesCell.Controls.Add(homeDirectoryLabel);
		}

        protected override void PopulatePropertyNameCell()
        {
            base.PopulatePropertyNameCell();

            PropertyNameLabel.Text = Res.HomeFolder;
        }
	}
}

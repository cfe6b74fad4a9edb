/*
 * Shows a user's home folder as one label built from the homeDirectory and homeDrive properties,
 * and adds both properties to the set to fetch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// 'HomeDirectory' property viewer
	/// </summary>
	public class HomeDirectoryPropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames(HashSet<string> propertyNames)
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
			// The cell is cleared first so that repeated binding does not stack labels. An empty
			// homeDirectory leaves the cell empty even if a drive is set.
			PropertyValuesCell.Controls.Clear();

			string homeDirectory = ((DirectoryObjectInfo)ParentDetailsView.TargetObject).GetPropertyValue<string>("homeDirectory");
			string homedrive = ((DirectoryObjectInfo)ParentDetailsView.TargetObject).GetPropertyValue<string>("homeDrive");

			if (string.IsNullOrEmpty(homeDirectory))
			{
				return;
			}
			else
			{
				Label label = new Label();

				if (string.IsNullOrEmpty(homedrive))
				{
					label.Text = homeDirectory;		
				}
				else
				{
					// The template gets the directory as argument 0 and the drive as argument 1.
					label.Text = string.Format(CultureInfo.CurrentCulture, Strings.HomeDirTempllate, homeDirectory, homedrive);
				}

				PropertyValuesCell.Controls.Add(label);
			}
		}

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();

			PropertyNameLabel.Text = Strings.HomeFolder;
		}
	}
}

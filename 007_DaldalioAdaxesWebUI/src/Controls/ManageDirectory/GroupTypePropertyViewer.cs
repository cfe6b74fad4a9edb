/*
 * Shows a read-only groupType value as a single label reading Security or Distribution.
 * AddRequredPropertyNames asks for groupType to be fetched. DataBindChildren reads it from the
 * bound object's snapshot property list and tests only the security-enabled flag, so all other
 * bits are ignored.
 */
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Web.ManageDirectory;
using Adsi=Daldalio.Adaxes.Adsi;
using AdsiInterop=Daldalio.Adaxes.Interop.Adsi;
using AdsiCache=Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI.WebControls;
using System;
using Res = Resources.Strings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class GroupTypePropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			propertyNames.Add("groupType");
		}

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();

			PropertyDisplayName = ClientStrings.GroupType;
		}

		protected override void DataBindChildren()
		{
			// Clearing first keeps repeated bindings from stacking labels.
			PropertyValuesCell.Controls.Clear();
			AdsiCache.IAdmPropertyList propertyList = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;
			AdsiInterop.ADS_GROUP_TYPE_ENUM groupType = AdsiHelper.GetSinglePropertyValue<AdsiInterop.ADS_GROUP_TYPE_ENUM>(
				propertyList, "groupType");

			Label valuesLabel = new Label();
			PropertyValuesCell.Controls.Add(valuesLabel);

			// Any value without the security flag, including zero, is shown as Distribution.
			if ((groupType & AdsiInterop.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
			{
				valuesLabel.Text = ClientStrings.Security;
			}
			else
			{
				valuesLabel.Text = ClientStrings.Distribution;
			}
		}
	}
}

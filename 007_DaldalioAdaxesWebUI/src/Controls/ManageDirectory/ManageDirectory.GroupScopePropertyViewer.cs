/*
 * Shows a group's scope in a details view as a single label. AddRequredPropertyNames asks for
 * groupType to be fetched. DataBindChildren then reads that attribute from the target object's
 * snapshot and turns its scope bits into Local, Global or Universal text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
  /// <summary>
  /// Represents group scope property viewer used in details view.
  /// </summary>
  public class GroupScopePropertyViewer : PropertyViewer
  {
    /// <exclude/>
    public override void AddRequredPropertyNames(Directory.UniqueItemCollection<string> propertyNames)
    {
      if (propertyNames == null)
      {
        throw new ArgumentNullException("propertyNames");
      }

      // DataBindChildren reads groupType from the snapshot, so it has to be requested here.
      propertyNames.Add("groupType");
    }

    /// <exclude/>
    protected override void PopulatePropertyNameCell()
    {
      base.PopulatePropertyNameCell();
      // This is set after the base call, so the name cell carries the group-scope caption.
      PropertyDisplayName = Web.UI.ClientSide.ClientStrings.GroupScope;
    }

    /// <exclude/>
    protected override void DataBindChildren()
    {
      // Clearing first keeps repeated binding from adding a second label.
      PropertyValuesCell.Controls.Clear();

      IAdmPropertyList pl = ParentDetailsView.TargetObjectContext.Snapshot.PropertyList;
      ADS_GROUP_TYPE_ENUM groupCategory = AdsiHelper.GetSinglePropertyValue<ADS_GROUP_TYPE_ENUM>(pl, "groupType");

      Label lbl = new Label();
      PropertyValuesCell.Controls.Add(lbl);

      // The bits are tested in a fixed order (domain local, global, universal), and the first
      // match wins. For example, 0x80000002 has only the global bit among the three, so it shows
      // Global. If none of the bits is set, the label stays empty.
      if ((groupCategory & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
      {
        lbl.Text = Web.UI.ClientSide.ClientStrings.Local;
        return;
      }
      if ((groupCategory & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
      {
        lbl.Text = Web.UI.ClientSide.ClientStrings.Global;
        return;
      }
      if ((groupCategory & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
      {
        lbl.Text = Web.UI.ClientSide.ClientStrings.Universal;
        return;
      }
    }

  }
}

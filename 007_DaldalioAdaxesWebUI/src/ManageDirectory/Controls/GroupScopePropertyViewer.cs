/*
 * Read-only property viewer that shows a group's scope in its values cell. It names groupType as
 * the property it needs, captions its name cell with the group scope string, and on data binding
 * reads groupType from the parent details view's target object and picks the label text from its
 * scope bits.
 */
using System;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using ClientScript = Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Shows object's group scope depending on the groupType given.
	/// </summary>
	/// <remarks>
	/// This control can be used in the PropertyViewerItem.ViewerType property.
	/// </remarks>
	public class GroupScopePropertyViewer : PropertyViewer
	{
		/// <summary>
		/// HashSet.Add ignores a name already present, so this viewer and the group type viewer can
		/// both add groupType.
		/// </summary>
		public override void AddRequredPropertyNames( System.Collections.Generic.HashSet<string> propertyNames )
		{
			if( propertyNames == null )
				throw new ArgumentNullException( "propertyNames" );
			propertyNames.Add( "groupType" );
		}

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			PropertyDisplayName = ClientScript.GroupScope;
		}

		protected override void DataBindChildren()
		{
			PropertyValuesCell.Controls.Clear();
			ADS_GROUP_TYPE_ENUM groupType =
				( ( DirectoryObjectInfo )ParentDetailsView.TargetObjectInfo ).GetPropertyValue<ADS_GROUP_TYPE_ENUM>( "groupType" );
			Label label = new Label();
			PropertyValuesCell.Controls.Add( label );
			// The bits are tested in this order and the first match wins; when no scope bit is
			// set, no text is assigned to the label.
			if( ( groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP ) != 0 )
				label.Text = ClientScript.Local;
			else if( ( groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP ) != 0 )
				label.Text = ClientScript.Global;
			else if( ( groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP ) != 0 )
				label.Text = ClientScript.Universal;
		}
	}
}

/*
 * Read-only property viewer that shows whether a group is a security or distribution group. It
 * needs only groupType and decides from the single security-enabled bit.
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
	/// Shows object's group type depending on the groupType given.
	/// </summary>
	/// <remarks>
	/// This control can be used in the PropertyViewerItem.ViewerType property.
	/// </remarks>
	public class GroupTypePropertyViewer : PropertyViewer
	{
		public override void AddRequredPropertyNames( System.Collections.Generic.HashSet<string> propertyNames )
		{
			if( propertyNames == null )
				throw new ArgumentNullException( "propertyNames" );
			propertyNames.Add( "groupType" );
		}

		protected override void PopulatePropertyNameCell()
		{
			base.PopulatePropertyNameCell();
			PropertyDisplayName = ClientScript.GroupType;
		}

		protected override void DataBindChildren()
		{
			// Clearing first keeps repeated binding from stacking labels.
			PropertyValuesCell.Controls.Clear();
			ADS_GROUP_TYPE_ENUM groupType =
				( ( DirectoryObjectInfo )ParentDetailsView.TargetObjectInfo ).GetPropertyValue<ADS_GROUP_TYPE_ENUM>( "groupType" );
			Label label = new Label();
			PropertyValuesCell.Controls.Add( label );
			// Only the security-enabled bit is checked; any other value, zero included, shows
			// Distribution, whatever scope bits are set.
			if( ( groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED ) != 0 )
				label.Text = ClientScript.Security;
			else
				label.Text = ClientScript.Distribution;
		}
	}
}

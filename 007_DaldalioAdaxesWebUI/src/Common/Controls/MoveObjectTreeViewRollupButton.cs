using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptComponentType( "Daldalio.Adaxes.MoveObjectTreeViewRollupButton" )]
	[ClientScriptReference( ScriptFilePath= "~/ClientSide/Common/MoveObjectTreeViewRollupButton.js" )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	// Represents an expandable Web server control that hosts a move object TreeView control.
	public class MoveObjectTreeViewRollupButton : TreeViewRollupButton, IMoveObjectTreeView
	{
		/// <summary>
		/// The moving object path reaches the client script only when one is set; a null path
		/// leaves the client property undefined.
		/// </summary>
		protected override void BuildScriptDescriptor( ScriptControlDescriptor descriptor )
		{
			base.BuildScriptDescriptor( descriptor );
			if( MovingObjectPath != null )
				descriptor.AddProperty( "movingObjectPath", MovingObjectPath.ToString() );
		}

		/// <summary>
		/// The trigger link reads "Move" unless other link text is supplied.
		/// </summary>
		protected override string DefaultTriggerLinkText
		{ get { return global::Resources.Strings.Move; } }

		/// <summary>
		/// The move-specific presenter gets this control, so it can read the moving object path,
		/// domain and business-unit flag.
		/// </summary>
		protected override TreeViewPresenter CreatePresenter()
		{ return new MoveObjectTreeViewPresenter( this ); }


		/// <summary>
		/// Gets or sets the AdsPath object for the object to move.
		/// The default is null if ADsPath data binding is not used.
		/// </summary>
		/// <remarks>It must be implicitly data-bound.</remarks>
		[DefaultValue( null )]
		public AdsPath MovingObjectPath
		{
			// The value is kept in view state so it survives postbacks; before any data binding it
			// is null.
			get { return ViewStateAccessor.GetValue( "MovingObjectPath", ( AdsPath )null ); }
			set { ViewStateAccessor.SetValue( "MovingObjectPath", value ); }
		}

		/// <summary>
		/// Gets or sets the name of the domain that hosts the selected objects to move.
		/// The default is null if used domain data binding is not used.
		/// </summary>
		/// <remarks>It must be implicitly data-bound.</remarks>
		[DefaultValue( null )]
		[ClientProperty]
		[ClientPropertyName( "movingObjectsDomain" )]
		public string MovingObjectsDomain
		{
			// Sent to the client as movingObjectsDomain through the ClientProperty attributes.
			get { return ViewStateAccessor.GetValue( "MovingObjectsDomain", ( string )null ); }
			set { ViewStateAccessor.SetValue( "MovingObjectsDomain", value ); }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the selected objects to move are placed in a business units container.
		/// The default is false if the data binding is not used.
		/// </summary>
		/// <remarks>It must be implicitly data-bound.</remarks>
		[ClientProperty]
		[ClientPropertyName( "areMovingObjectsFromBusinessUnitsContainer" )]
		[DefaultValue( false )]
		public bool AreMovingObjectsFromBusinessUnitsContainer
		{
			// Reads false when nothing has been stored.
			get { return ViewStateAccessor.GetValue( "AreMovingObjectsFromBusinessUnitsContainer", false ); }
			set { ViewStateAccessor.SetValue( "AreMovingObjectsFromBusinessUnitsContainer", value ); }
		}
	}
}

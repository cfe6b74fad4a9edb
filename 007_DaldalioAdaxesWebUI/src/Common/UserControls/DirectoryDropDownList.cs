using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using BrowseDirectoryTreeViewRollupButton =
	Daldalio.Adaxes.Web.UI.Common.Controls.BrowseDirectoryTreeViewRollupButton;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	[ClientScriptComponentType( "Daldalio.Adaxes.DirectoryDropDownList" )]
	[ClientScriptReference( ScriptFilePath= "~/ClientSide/Common/DirectoryDropDownList.js" )]
	// DirectoryDropDownList provides dropdown with some directory domain
	// objects as items and way to browse other directory objects.
	public class DirectoryDropDownList : ScriptUserControlBase
	{
		private string selectedObjectPath;

		protected DropDownList DropDownList;
		protected BrowseDirectoryTreeViewRollupButton BrowseDirBtn;

		/// <summary>
		/// Gets or sets the width of the DirectoryDropDownList control.
		/// </summary>
		/// <returns>Returns the width of the DropDownList control</returns>
		[DefaultValue( typeof( Unit ), "" )]
		public Unit DropDownListWidth
		{
			get { return DropDownList.Width; }
			set { DropDownList.Width = value; }
		}
		/// <summary>
		/// Gets of sets the direction of the rolled up BrowseDirectoryTreeViewRollupButton element.
		/// </summary>
		/// <value>The default is Daldalio.Adaxes.Web.Common.Controls.HorizontalPosition.Right</value>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// The new value is  neither Daldalio.Adaxes.Web.Common.Controls.HorizontalPosition.Right,
		/// nor Daldalio.Adaxes.Web.Common.Controls.HorizontalPosition.Left.
		/// </exception>
		[DefaultValue( HorizontalPosition.Right )]
		public HorizontalPosition RollupButtonDirection
		{
			// Only Left and Right are accepted. The grip offset is mirrored, -3 for Left and 3 for
			// Right, so the resize grip stays on the side the rollup opens toward.
			get { return BrowseDirBtn.HorizontalPosition; }
			set
			{
				switch( value )
				{
					case HorizontalPosition.Left:
					case HorizontalPosition.Right:
						BrowseDirBtn.HorizontalPosition = value;
						if( value == HorizontalPosition.Left )
							BrowseDirBtn.ResizableGripOffsetX = -3;
						else
							BrowseDirBtn.ResizableGripOffsetX = 3;
						break;
					default:
						throw new ArgumentOutOfRangeException( "value" );
				}
			}
		}

		/// <summary>
		/// Gets or sets the path of currently selected object.
		/// The default is an empty string ("").
		/// </summary>
		/// <remarks>The ADsPath is always transfered as the DistinguishedName property.</remarks>
		[DefaultValue( "" )]
		public string SelectedObjectPath
		{
			get
			{
				// On a visible postback the posted form value is read directly, because the list's
				// own selection is not restored yet at every page stage.
				if( IsPostBack && Visible )
					return Request.Form[ DropDownList.UniqueID ];
				else
					return DropDownList.SelectedValue;
			}
			set
			{
				// When the list is still empty the value is held back, and SetRootDomains applies
				// it after the items are filled.
				if( DropDownList.Items.Count == 0 )
					selectedObjectPath = value;
				else
					SetSelectedValue( value );
			}
		}

		/// <summary>
		/// By default when browsing directory directly in the dropdown (without editing
		/// text box) the selected value becomes "(All directory)" node path.
		/// To disable this behavior set ShowAllDirectoryItem property to false.
		/// </summary>
		[DefaultValue( true )]
		public bool ShowAllDirectoryItem
		{
			get
			{
				return BrowseDirBtn.InsertActiveDirectoryNode;
			}
			set
			{
				// Toggling keeps the "All domains" entry only at index 0. It is removed when
				// turned off and inserted when turned on, but only if items already exist.
				if( value != ShowAllDirectoryItem )
				{
					BrowseDirBtn.InsertActiveDirectoryNode = value;
					if( value == false )
					{
						if( DropDownList.Items.Count > 0 && IsAllDirectoryPath( DropDownList.Items[ 0 ].Value ) )
						DropDownList.Items.RemoveAt( 0 );
					}
					else if( DropDownList.Items.Count > 0 && !IsAllDirectoryPath( DropDownList.Items[ 0 ].Value ) )
						DropDownList.Items.Insert( 0, CreateAllDirectoryItem() );
				}
			}
		}

		/// <summary>
		/// Fills the control with the managed domains.
		/// </summary>
		public void LoadAllManagedDomains()
		{
			// The domain list is read through the nearest service using the current user's
			// credentials, so it depends on what that user may see.
			IHttpContext httpContext = HttpContextImpl.GetCurrent( Context );
			ManagedDomainCache domainsCache = new ManagedDomainCache
				( AdmObjectFactory.GetNearestService( httpContext.CurrentUser.Credential ) );
			// An empty selected domain means no item is marked selected.
			SetRootDomains( domainsCache.GetDomains( true ), string.Empty );
		}

		/// <summary>
		/// Sets the root domains.
		/// </summary>
		/// <param name="domains">The domains to set as root directory nodes.</param>
		public void SetRootDomains( ICollection<ManagedDomain> domains, string selectedDomain )
		{
			if( domains == null )
				throw new ArgumentNullException( "domains" );

			// Items are appended without clearing, so calling this twice duplicates the list.
			if( ShowAllDirectoryItem )
				DropDownList.Items.Add( CreateAllDirectoryItem() );
			List<string> onlyVisibleDomains = new List<string>( domains.Count );
			foreach( ManagedDomain domain in domains )
			{
				// Each item's value is the domain's naming-context ADsPath as a string, and its
				// text is the domain name.
				AdsPath domainPath = new AdsPath( domain.Name, domain.DefaultNamingContext );
				ListItem item = new ListItem( domain.Name, domainPath.ToString() );
				// Domain names match case-insensitively, so "CORP" selects "corp".
				if( StringComparer.OrdinalIgnoreCase.Equals( domain.Name, selectedDomain ) )
					item.Selected = true;
				DropDownList.Items.Add( item );
				onlyVisibleDomains.Add( domain.Name );
			}
			// The browse tree shows only the domains listed here.
			BrowseDirBtn.OnlyVisibleDomains = onlyVisibleDomains.ToArray();
			BrowseDirBtn.SelectedDomain = selectedDomain;

			if( selectedObjectPath != null )
				// sets the default SelectedObjectPath property value to the DropDownList
				SetSelectedValue( selectedObjectPath );
		}

		protected override void BuildScriptDescriptor( ScriptControlDescriptor descriptor )
		{
			if( descriptor == null )
				throw new ArgumentNullException( "descriptor" );

			base.BuildScriptDescriptor( descriptor );
		}

		/// <summary>
		/// The "All domains" entry carries the searcher's root ADsPath as its value;
		/// IsAllDirectoryPath recognises it with a case-insensitive comparison.
		/// </summary>
		private static ListItem CreateAllDirectoryItem()
		{
			return new ListItem( global::Resources.Strings.AllDomains, DirectoryObjectSearcher.RootAdsPath.ToString() );
		}

		private static bool IsAllDirectoryPath( string path )
		{
			return StringComparer.OrdinalIgnoreCase.Equals( path, DirectoryObjectSearcher.RootAdsPath.ToString() );
		}

		private void SetSelectedValue( string value )
		{
			// An existing item is matched case-insensitively and selected by index.
			for( int i = 0; i < DropDownList.Items.Count; i++ )
			{
				ListItem item = DropDownList.Items[ i ];
				if( StringComparer.OrdinalIgnoreCase.Equals( item.Value, value ) )
				{
					DropDownList.SelectedIndex = i;
					return;
				}
			}
			// Unknown paths are added as a new last item labelled with the object's full name. A
			// value that does not parse as an ADsPath is ignored and leaves the selection as it
			// was.
			try
			{
				AdsPath path = new AdsPath( value );
				ListItem item = new ListItem( AdsiHelper.GetObjectFullName( path ), value );
				DropDownList.Items.Add( item );
				DropDownList.SelectedIndex = DropDownList.Items.Count - 1;
			}
			catch( FormatException ) { }
		}
	}
}

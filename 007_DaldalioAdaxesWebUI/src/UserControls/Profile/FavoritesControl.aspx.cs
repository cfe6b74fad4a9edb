using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.Profile
{
	/// <summary>
	/// Control displaying user favorites.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/Profile/FavoritesControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.FavoritesControl")]
	public class FavoritesControl
		: DirectoryObjectGridBase, IFavoritesControl
	{
		private const string FavoritesContainerType = "adm-FavoriteContainer";
		private const string UnavailableObjectType = "adm-UnavailableObject";
		private const string FavoriteContainerPathProperty = "adm-FavoriteContainerPath";
		private const string ObjectGuidProperty = "objectGuid";

		/// <summary>
		/// Gets the path of the container, whose contents are currenly
		/// displayed.
		/// </summary>
		/// <value>
		/// Path of the container or an empty collection if root container of
		/// favorites list is displayed.
		/// </value>
		public IList<string> CurrentContainerPath
		{
			// Parsed once per request from the "path" query string and cached. With no parameter
			// the path is empty, which means the root container.
			get
			{
				if (currentContainerPath == null)
				{
					if (Request.QueryString["path"] == null)
					{
						currentContainerPath = new string[0];
					}
					else
					{
						currentContainerPath = FavoritesUtils.ConvertStringToContainerPath(
							Request.QueryString["path"]);
					}
				}

				return currentContainerPath;
			}
		}

		/// <summary>
		/// Gets or sets the name of the container, whose contents are currently
		/// displayed.
		/// </summary>
		/// <value>Container name.</value>
		public string CurrentContainerName
		{
			get
			{
				return NameLabel.Text;
			}
			set
			{
				// The label shows HTML-encoded text, so the getter returns the encoded form, not
				// the raw name.
				NameLabel.Text = HttpUtility.HtmlEncode(value);
				// The rename box is filled only on the first load, so a name the user typed is
				// kept across postbacks.
				if (!IsPostBack)
				{
					FindRenameTextBox().Text = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether links to common actions are displayed or not.
		/// </summary>
		/// <value>True if links are displayed, false otherwise.</value>
		public bool DisplayActionLinks
		{
			get
			{
				return ActionsPanel.Visible;
			}
			set
			{
				ActionsPanel.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets whether panel with button for creation of new container
		/// is displayed or not.
		/// </summary>
		/// <value>True if panel is displayed, false otherwise.</value>
		public bool DisplayCreateNewPanel
		{
			get
			{
				return CreateNewPanel.Visible;
			}
			set
			{
				CreateNewPanel.Visible = value;
			}
		}

		#region IFavoritesControl members

		public void DataBind(ICollection<DirectoryObjectInfo> dataSource)
		{
			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}

			// One key per bound row, in row order, so that selected row indexes can later be
			// mapped back to objects. An unavailable object without objectGuid adds a null key, so
			// every later row keeps its index.
			lastDataSourceKeys = new ArrayList(dataSource.Count);
			foreach (DirectoryObjectInfo item in dataSource)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(FavoritesContainerType, item.Type))
				{
					// A container's key is its value list for the container path property.
					// FetchSelectedObjects tells it apart by casting to IList<string>.
					lastDataSourceKeys.Add(item[FavoriteContainerPathProperty]);
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(UnavailableObjectType, item.Type))
				{
					if (item.Contains(ObjectGuidProperty))
					{
						// Only the first objectGuid value is kept. It is a byte[], which
						// FetchSelectedObjects tells apart from the other key kinds.
						lastDataSourceKeys.Add(item[ObjectGuidProperty][0]);
					}
					else
					{
						// A null key holds the row's place and is skipped when selected.
						lastDataSourceKeys.Add(null);
					}
				}
				else
				{
					lastDataSourceKeys.Add(item.Path);
				}
			}

			GridView.DataSource = dataSource;
			GridView.DataBind();
		}

		public ICollection<string> PropertiesToLoad
		{
			get
			{
				return GetRequiredProperties(true);
			}
		}

		/// <summary>
		/// Redirects to the content of container with the specified path.
		/// </summary>
		/// <param name="containerPath">Path of the container.</param>
		public void DisplayContainer(IList<string> containerPath)
		{
			if (containerPath == null)
			{
				throw new ArgumentNullException("containerPath");
			}

			// Passing true ends the response, so no code after this call runs.
			Response.Redirect(CreateUrlForContainerPath(containerPath), true);
		}

		/// <summary>
		/// Provides access to <see cref="RollupButton"/> for creation of new
		/// containers.
		/// </summary>
		public RollupButton CreateRollupButton
		{
			get
			{
				return CRBtn;
			}
		}

		/// <summary>
		/// Provides access to <see cref="RollupButton"/> for renaming current container.
		/// </summary>
		public RollupButton RenameRollupButton
		{
			get
			{
				return RRBtn;
			}
		}

		#endregion

		protected override LinkButton AddToBasketLinkButton
		{
			get
			{
				return AddToBasketLinkBtn;
			}
		}

		protected override BalloonExtender AddToBasketLinkBalloonExtender
		{
			get
			{
				return AddToBasketLinkBalloon;
			}
		}

		protected override LinkButton DeleteObjectsLinkButton
		{
			get
			{
				return DeleteObjectsLinkBtn;
			}
		}

		protected override BalloonExtender DeleteObjectsLinkBalloonExtender
		{
			get
			{
				return DeleteObjectsLinkBalloon;
			}
		}

		protected override ExportRollupButton ExportRollupButton
		{
			get
			{
				return ExportRollupBtn;
			}
		}

		protected override BalloonExtender ExportBalloonExtender
		{
			get
			{
				return (BalloonExtender)ExportRollupBtn.FindControl("ExportBalloon");
			}
		}

		protected override ScriptGridView GridView
		{
			get
			{
				return Gr.GridView;
			}
		}

		protected override Panel GridViewPanel
		{
			get
			{
				return GridViewPnl;
			}
		}

		protected override Panel NoObjectsPanel
		{
			get
			{
				return NoObjectsPnl;
			}
		}

		protected override HyperLink PrintObjectsLink
		{
			get
			{
				return PrintObjectsLnk;
			}
		}

		protected override BalloonExtender PrintObjectsLinkBalloonExtender
		{
			get
			{
				return PrintObjectsLinkBalloon;
			}
		}

		protected override Panel SelectedObjectActionsPanel
		{
			get
			{
				return SelectedObjectActionsPnl;
			}
		}

		protected override HyperLink SendMailLink
		{
			get
			{
				return SendMailLnk;
			}
		}

		protected override BalloonExtender SendMailLinkBalloonExtender
		{
			get
			{
				return SendMailLinkBalloon;
			}
		}

		/// <summary>
		/// Creates URL to the favorites page of the container with the
		/// specified path.
		/// </summary>
		/// <param name="containerPath">
		/// Path of the container to link to or an empty collection to link to
		/// root container.
		/// </param>
		/// <returns>
		/// URL of the page that displays container with the specified path.
		/// </returns>
		public static string CreateUrlForContainerPath(IList<string> containerPath)
		{
			// The root container is linked without a path parameter. This matches
			// CurrentContainerPath, which reads a missing parameter as the root.
			if (containerPath.Count == 0)
			{
				return "~/Favorites.aspx";
			}

			return UrlBuilder.BuildUrl("~/Favorites.aspx",
				"path", FavoritesUtils.ConvertContainerPathToString(containerPath));
		}

		protected override GridControlPresenter<IDirectoryObjectGrid> CreatePresenter()
		{
			return new FavoritesControlPresenter(this);
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);


			descriptor.AddProperty("favoriteContainerObjectType",
				FavoritesContainerType);
			descriptor.AddProperty("unavailableObjectObjectType",
				UnavailableObjectType);
			descriptor.AddProperty("createContainerRollupButtonID",
				CreateRollupButton.ClientID);
			descriptor.AddProperty("newContainerNameTextBoxID",
				CreateRollupButton.FindControl("NewContainerNameTextBox").ClientID);
			// The rename and delete client references are passed only when those controls are
			// visible, because hidden server controls do not render and their client IDs would
			// point at nothing.
			if (RenameRollupButton.Visible)
			{
				descriptor.AddComponentProperty("renameRollupButton",
					RenameRollupButton.ClientID);
				descriptor.AddElementProperty("renameTextBox",
					RenameRollupButton.FindControl("RenameTextBox").ClientID);
			}
			if (DeleteCurrentContainerLinkButton.Visible)
			{
				descriptor.AddElementProperty("deleteCurrentContainerLink",
					DeleteCurrentContainerLinkButton.ClientID);
			}
			descriptor.AddProperty("moveToContainerRollupButtonID",
				MoveToContainerRollupButton.ClientID);
			descriptor.AddProperty("moveToContainerLinkBalloonID",
				MoveToContainerRollupButton.FindControl("MoveToContainerLinkBalloon").ClientID);

			// The page favorites button is passed only when the master page is a Skeleton.
			Skeleton skeleton = Page.Master as Skeleton;
			if (skeleton != null)
			{
				descriptor.AddProperty("pageFavoritesRollupButtonID",
					skeleton.FavoritesRollupButton.ClientID);
			}

			// NameLabel.Text is already HTML-encoded, and the resource template is used as a
			// format string with the name as argument {0}.
			descriptor.AddProperty("deleteConfirmation",
				String.Format(CultureInfo.CurrentCulture,
					(string)GetLocalResourceObject("DeleteConfirmationTemplate"), NameLabel.Text));
		}

		/// <summary>
		/// Loads information about selected objects from the directory.
		/// </summary>
		/// <returns>
		/// Collection of <see cref="DirectoryObjectInfo"/>.
		/// </returns>
		protected override ICollection<DirectoryObjectInfo> FetchSelectedObjects()
		{
			// Null only when no data has been bound yet and no control state was restored, so
			// nothing can be selected.
			if (lastDataSourceKeys == null)
			{
				return new DirectoryObjectInfo[0];
			}

			ICollection<int> selectedRowIndexes = GridView.GetSelectedRowsIndexes();
			List<DirectoryObjectInfo> selectedObjects =
				new List<DirectoryObjectInfo>(selectedRowIndexes.Count);
			List<string> dnsOfObjectsToFind = new List<string>();

			foreach (int rowIndex in selectedRowIndexes)
			{
				// Selected indexes come from the client grid and can run past the keys kept from
				// the last binding. Such rows are skipped instead of throwing.
				if (rowIndex >= lastDataSourceKeys.Count)
				{
					continue;
				}

				object key = lastDataSourceKeys[rowIndex];
				// The key's runtime type tells the row kind as DataBind recorded it: an AdsPath
				// for a directory object, a byte[] GUID for an unavailable object, a string list
				// for a favorites container.
				AdsPath dn = key as AdsPath;
				if (dn != null)
				{
					dnsOfObjectsToFind.Add(dn.ToString());
					continue;
				}
				byte[] guid = key as byte[];
				if (guid != null)
				{
					// An unavailable object cannot be looked up in the directory, so a stand-alone
					// item carries only its type and GUID.
					DirectoryObjectInfo item = new DirectoryObjectInfo(
						(string)null, UnavailableObjectType, null, null);
					item[ObjectGuidProperty] = new ArrayList(1);
					item[ObjectGuidProperty].Add(guid);
					selectedObjects.Add(item);
					continue;
				}
				IList<string> path = key as IList<string>;
				if (path != null)
				{
					// The last element of a container path is that container's own name. For
					// example, path ["Team", "Admins"] gives the name "Admins". The path is never
					// empty here, because DataBind stores container paths as they come.
					string name = path[path.Count - 1];
					string type = FavoritesContainerType;
					// dn is always null at this point, since the AdsPath branch returned earlier.
					// Containers have no directory path.
					DirectoryObjectInfo item = new DirectoryObjectInfo(dn, type, name, null);
					item[FavoriteContainerPathProperty] = new ArrayList();
					item[FavoriteContainerPathProperty].Add(path);
					selectedObjects.Add(item);
					continue;
				}
			}

			// Directory objects are resolved in one search after the loop, so they end up after
			// containers and unavailable objects, not in grid row order.
			if (dnsOfObjectsToFind.Count > 0)
			{
				DirectoryObjectInfoDalc dalc = new DirectoryObjectInfoDalc(ExecutionContext);
				selectedObjects.AddRange(
					dalc.SearchObjects(dnsOfObjectsToFind, GetRequiredProperties(true), null));
			}

			return selectedObjects;
		}

		/// <summary>
		/// Initializes localization resources.
		/// </summary>
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();

			Button createButton = (Button)CreateRollupButton.FindControl("CreateButton");
			createButton.Text = global::Resources.Strings.Create;

			Label label = (Label)RenameRollupButton.FindControl("EnterNewNameLabel");
			label.Text = global::Resources.Strings.PleaseEnterNewName;
			RequiredFieldValidator reqValidator =
				(RequiredFieldValidator)RenameRollupButton.FindControl("RenameRequiredValidator");
			reqValidator.ErrorMessage = global::Resources.Strings.ObjectNameRequired;
			ValidatorCalloutExtender callout =
				(ValidatorCalloutExtender)RenameRollupButton.FindControl("RenameRequiredValidatorEx");
			callout.ErrorDescription = global::Resources.Strings.PleaseSpecifyObjectName;
			Button renameButton = FindRenameButton();
			renameButton.Text = global::Resources.Strings.Rename;
			renameButton.Width = new Unit(global::Resources.Strings.RenameButtonWidth,
				CultureInfo.InvariantCulture);
			MoveContainerRollupButton.SubmitButtonText = global::Resources.Strings.Move;
			MoveContainerRollupButton.SubmitButtonWidth = new Unit(
				global::Resources.Strings.MoveButtonWidth, CultureInfo.InvariantCulture);

			MoveToContainerRollupButton.SubmitButtonText = global::Resources.Strings.Move;
			MoveToContainerRollupButton.SubmitButtonWidth = new Unit(
				global::Resources.Strings.MoveButtonWidth, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Restores view-state information for the control from a previously saved state.
		/// </summary>
		/// <param name="savedState">An <see cref="Object"/> that represents
		/// the control state to be restored.</param>
		protected override void LoadControlState(object savedState)
		{
			// No saved state means the base control state is not restored either.
			if (savedState == null)
			{
				return;
			}

			Pair state = (Pair)savedState;
			base.LoadControlState(state.First);
			// The "as" cast leaves lastDataSourceKeys null if the stored value is missing or of
			// another type. FetchSelectedObjects then returns no selection.
			lastDataSourceKeys = state.Second as ArrayList;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			Button createButton = (Button)CreateRollupButton.FindControl("CreateButton");
			createButton.Click += CreateButton_Click;

			FindRenameButton().Click += RenameButton_Click;

			MoveContainerRollupButton.SelectTreeViewNode +=
				MoveContainerRollupButton_SelectTreeViewNode;
			DeleteCurrentContainerLinkButton.Click += DeleteCurrentContainerLinkButton_Click;
			MoveToContainerRollupButton.SelectTreeViewNode +=
				MoveToContainerRollupButton_SelectTreeViewNode;

			Gr.ResolveObjectNameLinkUrl += Gr_ResolveObjectNameLinkUrl;
			Gr.ResolveObjectTypeIcon += Gr_ResolveObjectTypeIcon;

			// Columns shown in this grid besides the defaults.
			SetVisibleColumns("Description", "Parent");

			DirectoryGridView grid = (DirectoryGridView)GridView;
			grid.AutoGenerateFavoriteTriggers = true;
			grid.AutoGenerateSelectCheckBoxes = true;
			// Sorting and paging are turned off, since both would reorder or split rows and break
			// the row-index-to-key mapping kept in lastDataSourceKeys.
			grid.AllowSorting = false;
			grid.AllowPaging = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			Presenter.Load();

			// The description appears only at the root of the favorites list.
			DescriptionLabel.Visible = CurrentContainerPath.Count == 0;
		}

		/// <summary>
		/// Saves any server control view-state changes that have
		/// occurred since the time the page was posted back to the server.
		/// </summary>
		/// <returns>The server control's current view state. If there is no
		/// view state associated with the control, this method returns null.
		/// </returns>
		protected override object SaveControlState()
		{
			// The row keys go into control state rather than view state, so they survive postbacks
			// even with view state turned off. LoadControlState must unpack the Pair in the same
			// order.
			Pair state = new Pair(base.SaveControlState(), lastDataSourceKeys);
			return state;
		}

		private Button FindRenameButton()
		{
			return (Button)RenameRollupButton.FindControl("RenameButton");
		}

		private TextBox FindRenameTextBox()
		{
			return (TextBox)RenameRollupButton.FindControl("RenameTextBox");
		}

		private void Gr_ResolveObjectTypeIcon(object sender, ResolveObjectTypeIconEventArgs e)
		{
			// Type matching here is case-sensitive, unlike the case-insensitive checks in
			// DataBind.
			if (StringComparer.Ordinal.Equals(e.ObjectInfo.Type, FavoritesContainerType))
			{
				// set properties for object type icon for favorite containers
				e.Icon = "favoritefolder.small.png";
				e.AlternateText = (string)GetLocalResourceObject("FavoritesFolder");
			}
			else if (StringComparer.Ordinal.Equals(e.ObjectInfo.Type, UnavailableObjectType))
			{
				// set properties for object type icon for unavailable objects
				e.Icon = "object.unavailable.png";
				e.AlternateText = global::Resources.Strings.UnavailableObject;
			}
			// for AD objects default grid behaviour will be used
		}

		private static void Gr_ResolveObjectNameLinkUrl(object sender, ResolveObjectNameLinkUrlEventArgs e)
		{
			if (StringComparer.Ordinal.Equals(e.ObjectInfo.Type, FavoritesContainerType))
			{
				// link to the favorites container
				IList<string> containerPath = e.ObjectInfo[FavoriteContainerPathProperty]
					as IList<string>;
				if (containerPath != null)
				{
					e.LinkUrl = CreateUrlForContainerPath(containerPath);
				}
			}
		}

		private void CreateButton_Click(object sender, EventArgs e)
		{
			// Validators may pass on the client but fail on the server, so the container is
			// created only when the page is valid.
			if (!Page.IsValid)
			{
				return;
			}

			TextBox newNameTextBox = (TextBox)CreateRollupButton.FindControl("NewContainerNameTextBox");
			((FavoritesControlPresenter)Presenter).AddContainer(newNameTextBox.Text);
		}

		private void DeleteCurrentContainerLinkButton_Click(object sender, EventArgs e)
		{
			((FavoritesControlPresenter)Presenter).DeleteCurrentContainer();
		}

		private void MoveContainerRollupButton_SelectTreeViewNode(object sender,
			SelectTreeViewNodeEventArgs e)
		{
			// The selected tree node is expected to carry FavoriteContainerExtraInfo. Any other
			// node kind throws InvalidCastException.
			FavoriteContainerExtraInfo extraInfo = (FavoriteContainerExtraInfo)e.SelectedNodeInfo.ExtraInfo;
			((FavoritesControlPresenter)Presenter).MoveCurrentContainer(extraInfo.ContainerPath);
		}

		private void MoveToContainerRollupButton_SelectTreeViewNode(object sender,
			SelectTreeViewNodeEventArgs e)
		{
			FavoriteContainerExtraInfo extraInfo = (FavoriteContainerExtraInfo)e.SelectedNodeInfo.ExtraInfo;
			((FavoritesControlPresenter)Presenter).MoveObjectsToContainer(extraInfo.ContainerPath);
		}

		private void RenameButton_Click(object sender, EventArgs e)
		{
			// Renaming happens only when the page validators pass, so an empty name from the
			// required-field validator is rejected.
			if (!Page.IsValid)
			{
				return;
			}

			((FavoritesControlPresenter)Presenter).RenameContainer(FindRenameTextBox().Text);
		}

		private IList<string> currentContainerPath;

		/// <summary>
		/// Keys of the objects displayed on the last data source binding.
		/// </summary>
		/// <remarks>
		/// This information is required to obtain selected objects by selected
		/// row indexes.
		/// </remarks>
		private ArrayList lastDataSourceKeys;

		protected UpdateProgress GridUpdateProgress;
		protected Panel CreateNewPanel;
		protected RollupButton CRBtn;
		protected Label NameLabel;
		protected Panel ActionsPanel;
		protected RollupButton RRBtn;
		protected FavoritesRollupButton MoveContainerRollupButton;
		protected HtmlGenericControl DeleteItem;
		protected LinkButton DeleteCurrentContainerLinkButton;
		protected Label DescriptionLabel;
		protected UpdatePanel GridPanel;
		protected Panel GridViewPnl;
		protected Panel SelectObjectActionsPanel;
		protected Label ObjectsTitleLabel;
		protected Panel SelectedObjectActionsPnl;
		protected FavoritesRollupButton MoveToContainerRollupButton;
		protected LinkButton AddToBasketLinkBtn;
		protected LinkButton DeleteObjectsLinkBtn;
		protected HyperLink PrintObjectsLnk;
		protected HyperLink SendMailLnk;
		protected ExportRollupButton ExportRollupBtn;
		protected BalloonExtender AddToBasketLinkBalloon;
		protected BalloonExtender DeleteObjectsLinkBalloon;
		protected BalloonExtender PrintObjectsLinkBalloon;
		protected BalloonExtender SendMailLinkBalloon;
		protected GridContainer Gr;
		protected Panel NoObjectsPnl;
		protected Label NoObjectLabel;
	}
}

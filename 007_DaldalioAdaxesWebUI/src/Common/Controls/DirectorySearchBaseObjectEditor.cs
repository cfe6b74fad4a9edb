/*
 * Renders a one-row table with a title label, a drop-down list of search base paths and a rollup
 * button that holds a directory tree, and keeps both choosers on the same selected path. Two modes
 * decide what they offer. With AllowSearchInAllDomains, they offer an "Everywhere" root plus the
 * managed domains and a domain tree; otherwise they offer only the CustomRootNodePaths. These
 * settings live in view state. OnLoad fills the list and the tree once child controls exist and
 * then sets a flag, after which changing either mode property rebuilds them at once. The list
 * shows readable object names for its path values through ConvertItemValueToText.
 */
using System;
using System.ComponentModel;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;

using Resources;

using ListItem = System.Web.UI.WebControls.ListItem;
using TableCell = System.Web.UI.WebControls.TableCell;
using TableRow = System.Web.UI.WebControls.TableRow;
using Unit = System.Web.UI.WebControls.Unit;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[ClientScriptComponentType("Daldalio.Adaxes.DirectorySearchBaseObjectEditor")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DirectorySearchBaseObjectEditor.js")]
	public class DirectorySearchBaseObjectEditor : ScriptControlBase, Web.Common.Controls.IDirectorySearchBaseObjectEditor
	{
		#region Constants
		/// <summary>
		/// BuildCssClass appends this after the base classes; the three cell classes below style
		/// the label, drop-down and rollup-button cells.
		/// </summary>
		private const string defaultCssClass = "sBaseObjEditor";

		// child controls' csses
		private const string titleCellCssClass = "sBaseObjEditor-titleCell";
		private const string dropDownListCellCssClass = "sBaseObjEditor-ddListCell";
		private const string rollupButtonCellCssClass = "sBaseObjEditor-rBtnCell";
		#endregion

		#region Fields
		private Label titleLabel;
		private CustomDropDownList dropDownList;
		private BrowseDirectoryTreeViewRollupButton rollupButton;
		/// <summary>
		/// Stays false until the first InitChildControls in OnLoad; before that, the mode setters
		/// only store their values, because the list is filled at load anyway.
		/// </summary>
		private bool areChildControlsInitialized;
		#endregion

		#region ViewState implementation
		[DefaultValue(true)]
		public bool AllowSearchInAllDomains
		{
			get
			{
				return ViewStateAccessor.
					GetValue<bool>("AllowSearchInAllDomains", true);
			}
			set
			{
				if (AllowSearchInAllDomains != value)
				{
					// The value is stored before the paths are cleared, so the rebuild that the
					// CustomRootNodePaths setter triggers already sees the new mode.
					ViewStateAccessor.SetValue<bool>("AllowSearchInAllDomains", value);

					if (value)
					{
						// a strange step, but SharePoint crashes in View-Edit mode
						// if thougn AllowSearchInAllDomains is set, Custom root nodes
						// are persisted as well
						//
						CustomRootNodePaths = null;
					}

					// When already initialized, enabling all-domain search rebuilds twice: once
					// inside the CustomRootNodePaths setter and once here. The list is cleared
					// first each time, so its items are not duplicated.
					if (areChildControlsInitialized)
					{
						ReInitChildControls();
					}
				}
			}
		}

		public string[] CustomRootNodePaths
		{
			get
			{
				return ViewStateAccessor.GetArrayValue<string>("CustomRootNodePaths");
			}
			set
			{
				ViewStateAccessor.SetArrayValue<string>("CustomRootNodePaths", value);

				// A non-empty array switches to custom-root mode. Null or empty leaves the mode as
				// it is, which lets the AllowSearchInAllDomains setter clear the paths without
				// flipping itself back. Example: setting one path while the flag is true stores
				// the path, sets the flag to false (one rebuild), then rebuilds again below.
				if (value != null && value.Length > 0)
				{
					AllowSearchInAllDomains = false;
				}

				if (areChildControlsInitialized)
				{
					ReInitChildControls();
				}
			}
		}

		/// <summary>
		/// Only InitDropDownList and InitRollupButton read this, so unlike the two properties
		/// above, changing it does nothing until the next rebuild or load.
		/// </summary>
		[DefaultValue(true)]
		public bool DisplayOnlyBindableDomains
		{
			get
			{
				return ViewStateAccessor.
					GetValue<bool>("DisplayOnlyBindableDomains", true);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("DisplayOnlyBindableDomains", value);
			}
		}
		#endregion

		/// <summary>
		/// Reads and writes the drop-down's selected value. The setter also points the tree view's
		/// selected node at the same path so the two choosers agree; assigning the current value
		/// changes nothing.
		/// </summary>
		public string SelectedObjectPath
		{
			get
			{
				EnsureChildControls();
				return dropDownList.SelectedValue;
			}
			set
			{
				EnsureChildControls();
				if (value != SelectedObjectPath)
				{
					dropDownList.SelectedValue = value;
					rollupButton.TreeView.SelectedNodeExtraInfo = value;
				}
			}
		}

		#region Implementations of ControlBase

		/// <summary>
		/// Builds one table row with label, drop-down and rollup-button cells; the list and the
		/// tree stay empty here until OnLoad fills them.
		/// </summary>
		protected override void CreateChildControls()
		{
			// initialization of a markup structure
			//
			Table table = new Table();
			Controls.Add(table);

			// a single row
			//
			TableRow row = new TableRow();
			table.Rows.Add(row);

			// cell containing the label
			//
			TableCell titleCell = new TableCell();
			row.Cells.Add(titleCell);
			titleCell.CssClass = titleCellCssClass;
			titleLabel = new Label();
			titleCell.Controls.Add(titleLabel);

			// cell containing the drop-down list
			//
			TableCell ddListCell = new TableCell();
			row.Cells.Add(ddListCell);
			ddListCell.CssClass = dropDownListCellCssClass;
			dropDownList = new CustomDropDownList();
			dropDownList.ID = "DDList";
			ddListCell.Controls.Add(dropDownList);
			dropDownList.AreValuesCaseSensitive = false;
			// The list displays each item value through ConvertItemValueToText, so path values
			// appear as object full names.
			dropDownList.ItemValueToTextConverter =
				ConvertItemValueToText;

			// cell containing a BrowseDirectoryTreeViewRollupButton
			//
			TableCell rBtnCell = new TableCell();
			row.Cells.Add(rBtnCell);
			rBtnCell.CssClass = rollupButtonCellCssClass;
			rollupButton = new BrowseDirectoryTreeViewRollupButton();
			rollupButton.ID = "RBtn";
			rBtnCell.Controls.Add(rollupButton);

			rollupButton.TreeView.DisplayDomainsSettings.DisplayUnderActiveDirectoryNode = true;

			rollupButton.TreeView.EmptyContentText = Strings.NoObjects;
			// The popup has a fixed size of 250 by 290 and no submit or cancel button; its Right
			// direction matches the RollupButtonDirection default.
			rollupButton.ContentMinimumWidth = 250;
			rollupButton.ContentMinimumHeight = 290;
			rollupButton.HorizontalPosition = HorizontalPosition.Right;
			rollupButton.ShowSubmitButton = false;
			rollupButton.ShowCancelButton = false;
			// there were anomalies in fetching of children in
			// this places - a combined filter was applied to
			// child nodes initially, despite TreeView's IsLeaf
			// setting
			//
			rollupButton.TreeView.FetchChildNodesFilter =
				Adaxes.Ldap.FilterBuilder.CombineWithOr(
				"objectCategory",
				GlobalConstants.CommonContainerObjectTypes);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Child controls must exist before InitChildControls writes to the list and the tree.
			EnsureChildControls();
			InitChildControls();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			EnsureChildControls();

			// CustomDropDownList does not "handle by itself" 
			// the embeddment of its caption, so it is guaranteed
			// that the Captions propertis of the DropDownList
			// corresponds to the Title of this object
			//
			if (IsTitleEmbedded)
			{
				dropDownList.Caption = Title;
			}

			base.Render(writer);
		}

		protected override System.Web.UI.HtmlTextWriterTag TagKey
		{
			get
			{
				return System.Web.UI.HtmlTextWriterTag.Div;
			}
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		#endregion

		#region Public properties

		public Unit DropDownListSelectedValueLabelWidth
		{
			get
			{
				EnsureChildControls();
				return dropDownList.SelectedValueLabelWidth;
			}
			set
			{
				EnsureChildControls();
				dropDownList.SelectedValueLabelWidth = value;
			}
		}

		[DefaultValue(HorizontalPosition.Right)]
		public HorizontalPosition RollupButtonDirection
		{
			get
			{
				EnsureChildControls();
				return rollupButton.HorizontalPosition;
			}
			set
			{
				// Only Left and Right are accepted; any other value throws before child controls
				// are created.
				if (value != HorizontalPosition.Left && value != HorizontalPosition.Right)
				{
					throw new ArgumentOutOfRangeException("value");
				}

				EnsureChildControls();
				rollupButton.HorizontalPosition = value;
			}
		}

		[Localizable(true)]
		public string Title
		{
			get
			{
				EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				EnsureChildControls();
				titleLabel.Text = value;
			}
		}

		/// <summary>
		/// Stored as the inverse of the label's visibility: true hides the separate label, and
		/// Render then copies Title into the drop-down's caption instead.
		/// </summary>
		[DefaultValue(false)]
		public bool IsTitleEmbedded
		{
			get
			{
				EnsureChildControls();
				return !titleLabel.Visible;
			}
			set
			{
				EnsureChildControls();
				titleLabel.Visible = !value;
			}
		}

		#endregion

		#region Infrastructure

		/// <summary>
		/// Clearing the items first keeps a repeated rebuild from appending the same entries again;
		/// the tree settings are simply reassigned.
		/// </summary>
		private void ReInitChildControls()
		{
			dropDownList.Items.Clear();
			InitChildControls();
		}

		private void InitChildControls()
		{
			InitDropDownList();
			InitRollupButton();

			// From here on, the mode property setters rebuild the list and the tree immediately.
			this.areChildControlsInitialized = true;
		}

		private void InitDropDownList()
		{
			if (AllowSearchInAllDomains)
			{
				// we SHOULD add the default "(Directory)" item if the container
				// comprises of two or more elements, but currently this item
				// will not be correctly processed in case if only one
				// or none domain is managed.
				//
				ListItem allDirectoryItem = CreateAllDirectoryItem();
				dropDownList.Items.Add(allDirectoryItem);

				IHttpContext context = HttpContextImpl.GetCurrent(Context);

				var managedDomainCache = new ManagedDomainCache(context);

				var managedDomains =
					managedDomainCache.GetDomains(true);

				// Domains are listed only when more than one is managed. Example: three managed
				// domains, one of them not default-context-bindable, with
				// DisplayOnlyBindableDomains true, give Everywhere plus two domain items; a single
				// managed domain gives Everywhere alone.
				if (managedDomains.Count > 1)
				{
					foreach (var domain in managedDomains)
					{
						if (DisplayOnlyBindableDomains
							&& !domain.IsDefaultContextBindable)
						{
							continue;
						}

						// The item value is the AdsPath built from the domain's name and default
						// naming context, while its text is the plain domain name.
						AdsPath domainAdsPath = new AdsPath(domain.Name, domain.DefaultNamingContext);

						ListItem item = new ListItem(domain.Name, domainAdsPath.ToString());
						dropDownList.Items.Add(item);
					}
				}
			}
			else
			{
				foreach (string root in this.CustomRootNodePaths)
				{
					// instead of displaying the absolute paths, we will display
					// the LDAP-ized paths
					//
					string rootFullName = AdsiHelper.GetObjectFullName(new AdsPath(root));
					ListItem item = new ListItem(rootFullName, root);
					dropDownList.Items.Add(item);
				}
			}
		}

		private void InitRollupButton()
		{
			// Mirrors the drop-down's mode: either a domain tree that follows
			// DisplayOnlyBindableDomains, or a tree rooted at CustomRootNodePaths.
			if (AllowSearchInAllDomains)
			{
				rollupButton.TreeView.DisplayDomains = true;
				rollupButton.TreeView.DisplayDomainsSettings.
					DisplayOnlyBindableDomains = DisplayOnlyBindableDomains;
			}
			else
			{
				rollupButton.TreeView.DisplayDomains = false;
				rollupButton.TreeView.CustomRootNodesExtraInfo =
					CustomRootNodePaths;
			}
		}

		private static ListItem CreateAllDirectoryItem()
		{
			// The text is the localized Everywhere string and the value is the searcher's root
			// path.
			ListItem result =
				new ListItem(Strings.Everywhere,
				DirectoryObjectSearcher.RootAdsPath.ToString());

			return result;
		}

		// this method is stateless and thus may be declared "static"
		//
		private static string ConvertItemValueToText(string value)
		{
			// If building the AdsPath or resolving its full name throws FormatException, the raw
			// value is returned as its own text; other exceptions propagate.
			try
			{
				Adsi.AdsPath path = new Adsi.AdsPath(value);

				// retrieving the human-readable name
				//
				string fullName = AdsiHelper.GetObjectFullName(path);
				return fullName;
			}
			catch (FormatException)
			{ }

			return value;
		}
		#endregion
	}
}

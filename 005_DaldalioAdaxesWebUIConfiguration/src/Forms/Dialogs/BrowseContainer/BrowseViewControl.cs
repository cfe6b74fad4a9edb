/*
 * Shows a tree of managed domains and their containers and organizational units so the user can
 * pick one, loading each node's children only when it is opened. The host calls SetData first: it
 * fills the image list, builds the root with one placeholder child per managed domain and stores
 * the start DN. Load then creates the Presenter and opens the tree at that start node. A node's
 * Checked flag means its children are loaded; BeforeExpand turns an expand of an unloaded node
 * into a ReloadNodeAsync fetch, and GetData hands back the selected node's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Reflection;
using System.Threading;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

using MainResources = Daldalio.Adaxes.Web.UI.Configuration.Resources;
using DialogResources = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Resources;
using Helper = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.Helper;
using DnItemData = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.DnItemData;
using ObjectTypeImageListExtensions = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.ObjectTypeImageListExtensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer
{
	internal partial class BrowseViewControl : UserControl, IWinView<Presenter, ViewModel>
	{
		/// <summary>
		/// Used both to match object types and to sort nodes by their canonical-name Name, ignoring
		/// case.
		/// </summary>
		private static readonly System.StringComparer cmp = System.StringComparer.OrdinalIgnoreCase;
		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		private Presenter presenter = null;
		/// <summary>
		/// Created empty in Init and handed to BalloonHelper by ShowError.
		/// </summary>
		private Dictionary<string, Control> scopeControlMap = null;

		private IAdmService admService;

		private TreeNode rootNode;

		/// <summary>
		/// Set by SetData from the start DN; InsertSelectedNodeData opens the tree at it during
		/// Load.
		/// </summary>
		private DnItemData selectedNodeData;

		/// <summary>
		/// While false, BeforeExpand and ReloadNodeAsync do nothing, so Expand calls made while
		/// placing the start node do not start fetches.
		/// </summary>
		private bool searchEnabled;

		/// <summary>
		/// Held by ReloadNodeAsync while it swaps a node's children and images.
		/// </summary>
		private object treeViewSync = new object();

		/// <summary>
		/// Index the image list gives for the "unknown" key, set in SetData; icon lookups that
		/// return it fall back to other icons.
		/// </summary>
		private int unknownIndex;

		private DnItemData[] managedDomains;

		public BrowseViewControl()
		{
			InitializeComponent();

			InitControls();
		}

		/// <summary>
		/// A null presenter is rejected before anything is stored; otherwise bs is bound to the
		/// presenter's model.
		/// </summary>
		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null)
			{
				throw new ArgumentNullException("presenterInit");
			}

			using (new WaitCursor())
			{
				this.presenter = presenterInit;
				this.scopeControlMap = new Dictionary<string, Control>();

				bs.DataSource = presenter.Model;
			}
		}

		/// <summary>
		/// With no presenter yet there is nothing to check, so the view counts as valid.
		/// </summary>
		public bool IsValid()
		{
			if (presenter == null)
			{
				return true;
			}

			return presenter.GetError() == null;
		}

		public void ShowError()
		{
			if (presenter == null)
			{
				return;
			}

			IErrorInfo error = presenter.GetError();
			if (error == null)
			{
				return;
			}

			BalloonHelper.Show(toolTip, error, scopeControlMap);
		}

		/// <summary>
		/// Drops every data binding and points bs at the ViewModel type instead of the model object
		/// before disposing it, so nothing stays bound to the presenter's model; the tooltip is
		/// emptied before the components go.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				Control[] controls = this.FilterControls<Control>();
				foreach (Control c in controls)
				{
					if (c.DataBindings != null)
					{
						c.DataBindings.Clear();
					}
				}

				bs.SuspendBinding();
				bs.DataSource = typeof(ViewModel);
				bs.DataMember = string.Empty;
				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				toolTip.Active = false;
				toolTip.RemoveAll();

				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitControls()
		{
			OkButton.Text = MainResources.Strings.Ok;
			CancelButton.Text = MainResources.Strings.Cancel;

			// SetStyle is protected on Control, so it is reached by reflection to turn on
			// optimized double buffering for the tree view.
			MethodInfo setStyle = typeof(Control)
				.GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
			setStyle.Invoke(treeView,
				new[] { ControlStyles.OptimizedDoubleBuffer, (object)true });

			// Children stay sorted by Name, which Translate sets to the canonical name.
			treeView.TreeViewNodeSorter = new NodeSorter();
			treeView.Sorted = true;
		}

		/// <summary>
		/// Rebuilds the tree as one "top" root with an unloaded child per managed domain, with
		/// drawing held off until done; needs managedDomains, which SetData sets just before
		/// calling it.
		/// </summary>
		private void InitRootNode()
		{
			List<DnItemData> managedDomainsData = new List<DnItemData>(managedDomains);

			treeView.SuspendLayout();
			treeView.BeginUpdate();
			treeView.Nodes.Clear();

			int imageIndex = imageList.IndexOf("top");
			rootNode = new TreeNode(
				DialogResources.Strings.BrowseTreeRootNodeText, imageIndex, imageIndex);
			rootNode.Name = "top";
			DnItemData topNodeData = Helper.CreateDnItemData("top");

			rootNode.Tag = topNodeData;
			treeView.Nodes.Add(rootNode);

			foreach (DnItemData itemData in managedDomainsData)
			{
				TreeNode childNode = Translate(itemData);
				ResetToLoading(childNode);
				rootNode.Nodes.Add(childNode);
				// Marks the root as loaded so expanding it shows these domains without a fetch;
				// with no managed domains the flag stays unset and the root is fetched like any
				// other node.
				rootNode.Checked = true;
			}

			treeView.EndUpdate();
			treeView.ResumeLayout();
		}

		/// <summary>
		/// Marks a node as not loaded: Checked false, children replaced by one "loading..."
		/// placeholder so the tree still draws an expand sign, and the node collapsed.
		/// </summary>
		private static void ResetToLoading(TreeNode node)
		{
			if (node == null)
			{
				return;
			}

			node.Checked = false;
			node.Nodes.Clear();

			node.Nodes.Add(new TreeNode
				{
					Name = "loading",
					ImageIndex = -1,
					Text = "loading...",
					Checked = true
				});

			node.Collapse(false);

		}

		/// <summary>
		/// Skipped in the designer. Building the presenter here, on the UI thread, gives it the UI
		/// SynchronizationContext; needs SetData to have run, since rootNode and admService come
		/// from it.
		/// </summary>
		private void BrowseViewControl_Load(object sender, EventArgs e)
		{
			if (this.DesignMode)
			{
				return;
			}

			ViewModel viewModel = new ViewModel();
			Presenter localPresenter = new Presenter(
				viewModel, admService, SynchronizationContext.Current);
			Init(localPresenter);
			InsertSelectedNodeData();

			this.treeView.Focus();
		}

		/// <summary>
		/// A loaded node just expands. An unloaded one is collapsed and expanded again, which goes
		/// through BeforeExpand and starts the fetch; either way the OK button follows the new
		/// selection.
		/// </summary>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode selectedNode = e.Node;

			if (selectedNode == null)
			{
				return;
			}

			if (selectedNode.Checked)
			{
				selectedNode.Expand();
				selectedNode.EnsureVisible();
				UpdateOkButtonEnable();
				return;
			}

			if (searchEnabled)
			{
				selectedNode.Collapse();
				selectedNode.Expand();
			}
			selectedNode.EnsureVisible();
			UpdateOkButtonEnable();
		}

		/// <summary>
		/// Expanding an unloaded node is cancelled and replaced by a fetch; ReloadNodeAsync sets
		/// Checked and expands the node again once the children are in, and that second pass is let
		/// through.
		/// </summary>
		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (!searchEnabled)
			{
				return;
			}

			TreeNode selectedNode = e.Node;

			if (selectedNode == null)
			{
				e.Cancel = true;
				return;
			}

			if (selectedNode.Checked)
			{
				e.Cancel = false;
				return;
			}

			e.Cancel = true;
			ReloadNodeAsync(selectedNode);
		}

		/// <summary>
		/// If the start node is already in the tree it is reset and expanded, which fetches it.
		/// Otherwise nodes are built from it up to the nearest existing ancestor, then it is
		/// selected and expanded. Failing both, the root is selected.
		/// </summary>
		private void InsertSelectedNodeData()
		{
			searchEnabled = false;

			if (selectedNodeData != null)
			{
				TreeNode resNode = FindNode(selectedNodeData.Canonical);
				if (resNode != null)
				{
					ResetToLoading(resNode);
					resNode.Checked = false;
					searchEnabled = true;
					resNode.Expand();
					resNode.EnsureVisible();
					treeView.SelectedNode = resNode;
					resNode.EnsureVisible();
					treeView.Focus();
					return;
				}

				resNode = Translate(selectedNodeData);
				BuildParentChain(resNode);
				// Looked up by name again because the translated node is only in the tree if
				// BuildParentChain reached an existing ancestor.
				TreeNode[] foundedNodes = treeView.Nodes.Find(resNode.Name, true);
				if (foundedNodes.Length > 0)
				{
					resNode = foundedNodes[0];
					resNode.Checked = false;
					resNode.Expand();
					resNode.EnsureVisible();
					treeView.SelectedNode = resNode;
					resNode.EnsureVisible();
					treeView.Focus();
					searchEnabled = true;
					resNode.Collapse(false);
					resNode.Expand();
					return;
				}
			}

			rootNode.EnsureVisible();
			treeView.SelectedNode = rootNode;
			rootNode.Expand();
			searchEnabled = true;
		}

		/// <summary>
		/// Walks up the DN: if the parent's canonical name is in the tree, the node replaces that
		/// parent's children; otherwise a parent node is made from the parent DN with this node as
		/// its only child, and the walk goes on from it. E.g. for OU=B,OU=A under a domain in the
		/// tree, node B goes under a new node A, which replaces the domain's placeholder. An
		/// unparsable DN stops the walk.
		/// </summary>
		private void BuildParentChain(TreeNode node)
		{
			if (node == null)
			{
				return;
			}

			DnItemData nodeData = node.Tag as DnItemData;
			if (nodeData == null) // ==> node not exists
			{
				return;
			}

			DN nodeDN;
			try
			{
				nodeDN = new DN(nodeData.Dn);
			}
			catch
			{
				return;
			}
			DN parentDN = nodeDN.Parent;
			string parentCN = Helper.GetCanonical(parentDN);

			TreeNode parentNode = FindNode(parentCN);
			if (parentNode != null)
			{
				parentNode.Nodes.Clear();
				parentNode.Nodes.Add(node);
				return;
			}

			string parentDn = parentDN.ToString();
			DnItemData parentData = Helper.CreateDnItemData(parentDn);
			parentNode = this.Translate(parentData);

			parentNode.Nodes.Clear();
			parentNode.Nodes.Add(node);
			BuildParentChain(parentNode);
		}

		/// <summary>
		/// Searches the whole tree by node Name, that is canonical name, and returns the first
		/// match or null.
		/// </summary>
		private TreeNode FindNode(string canonicalName)
		{
			TreeNode[] foundNodes = treeView.Nodes.Find(canonicalName, true);
			if (foundNodes.Length < 1)
			{
				return null;
			}
			else
			{
				return foundNodes[0];
			}
		}

		/// <summary>
		/// Builds an unloaded node: domains show their canonical name, other objects their Name.
		/// The node's Name is the canonical name, used by Find and the sorter; Tag keeps the data.
		/// </summary>
		private TreeNode Translate(DnItemData data)
		{
			string txt;
			if (cmp.Equals("domainDns", data.ObjectType))
			{
				txt = data.Canonical;
			}
			else
			{
				txt = data.Name;
			}

			int ind = GetImageIndex(data);
			int expan = ind;

			TreeNode result = new TreeNode(txt, ind, expan);

			result.Name = data.Canonical;

			result.Tag = data;

			ResetToLoading(result);

			return result;
		}

		/// <summary>
		/// When the object type yields the unknown index, the DN prefix decides: a DN starting with
		/// "CN" gets the container icon, one starting with "OU" the organizational unit icon, so
		/// OU=Sales,... with an unlisted type shows as an OU.
		/// </summary>
		private int GetImageIndex(DnItemData data)
		{
			int result = imageList.IndexOf(data.ObjectType);

			if (result != unknownIndex)
			{
				return result;
			}

			if (data.Dn.StartsWith("cn", StringComparison.OrdinalIgnoreCase))
			{
				return imageList.IndexOf("container");
			}

			if (data.Dn.StartsWith("ou", StringComparison.OrdinalIgnoreCase))
			{
				return imageList.IndexOf("organizationalUnit");
			}

			return result;
		}

		/// <summary>
		/// Must be called on the UI thread, whose SynchronizationContext it captures. Shows a busy
		/// icon, then on a thread-pool thread asks the presenter for children; errors and results
		/// are sent back to the UI thread, where nothing happens if the tree is disposed.
		/// </summary>
		private void ReloadNodeAsync(TreeNode node)
		{
			if (!searchEnabled)
			{
				return;
			}

			if (node == null)
			{
				return;
			}

			if (node.Checked) // already checked
			{
				return;
			}

			SynchronizationContext context = SynchronizationContext.Current;

			ResetToLoading(node);
			DnItemData nodeData = node.Tag as DnItemData;
			if (nodeData != null)
			{ // set waiting image of node
				// Falls back to the normal icon when no busy icon exists for this type.
				int newImageInd = ObjectTypeImageListExtensions.IndexOfWaiting(treeView.ImageList, nodeData.ObjectType);
				if (unknownIndex == newImageInd)
				{
					newImageInd = GetImageIndex(nodeData);
				}
				node.ImageIndex = newImageInd;
			}

			// search asynchronously
			ThreadPool.QueueUserWorkItem((state) =>
				{
					DnItemData expandedNodeData = node.Tag as DnItemData;
					if (expandedNodeData == null)
					{
						return;
					}

					IList<DnItemData> dataItems = this.presenter.FindChildNodes(expandedNodeData,
						(e) =>
						{
							context.Send((o) =>
							{
								if ((treeView == null) || treeView.IsDisposed)
								{
									return;
								}

								if (e == null)
								{
									return;
								}

								ShowError(e);
							}, null);
						});

					context.Send((o) =>
					{
						if ((treeView == null) || treeView.IsDisposed)
						{
							return;
						}

						try
						{
							// Nodes are built before taking the lock so the tree stays frozen only
							// for the swap.
							var tns = new List<TreeNode>(dataItems.Select(d => Translate(d.GetCopy())));

							lock (treeViewSync)
							{
								treeView.SuspendLayout();
								treeView.BeginUpdate();

								TreeNodeCollection childNodes = node.Nodes;
								try
								{
									if (childNodes.Count > 0)
									{
										childNodes.Clear();
									}
								}
								catch
								{
								}
								node.Collapse(false);
								if (tns.Count > 0)
								{
									childNodes.AddRange(tns.ToArray());
								}

								ImageList imgList = treeView.ImageList;

								// set image for node
								int index = imgList.IndexOf(expandedNodeData.ObjectType);
								if (unknownIndex == index)
								{
									index = GetImageIndex(expandedNodeData);
								}
								node.ImageIndex = index;

								// set image for selectedNode
								index = imgList.IndexOfSelected(expandedNodeData.ObjectType);
								if (unknownIndex == index)
								{
									index = node.ImageIndex;
								}
								node.SelectedImageIndex = index;

								treeView.EndUpdate();
								treeView.ResumeLayout(false);

								// Checked is set before the final Expand so BeforeExpand lets it
								// through instead of fetching again.
								node.Checked = true;
								node.Collapse(false);
								node.Expand();
							}
						}
						catch (Exception ex)
						{
							Logger.Log(MessageType.Error, ex);
						}
					}, null);
				});
		}

		/// <summary>
		/// Only the first error gets a message box, titled with the parent form's text or else the
		/// application title; later ones are only logged as warnings.
		/// </summary>
		private void ShowError(Exception ex)
		{
			if (errorCount > 0)
			{
				Logger.Log(MessageType.Warning, ex);
				return;
			}

			++errorCount;

			string txt = MainResources.Strings.ApplicationTitle;
			if ((this.ParentForm != null) && !string.IsNullOrEmpty(this.ParentForm.Text))
			{
				txt = this.ParentForm.Text;
			}

			string errorLines = Helper.GetErrLines(ex);

			MessageBox.Show(this, errorLines, txt,
				MessageBoxButtons.OK, MessageBoxIcon.Error,
				MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
		}

		/// <summary>
		/// OK is off for the root and for no selection, on for any other node.
		/// </summary>
		private void UpdateOkButtonEnable()
		{
			if ((treeView.SelectedNode == rootNode) || (treeView.SelectedNode == null))
			{
				OkButton.Enabled = false;
			}
			else
			{
				OkButton.Enabled = true;
			}
		}

		private int errorCount = 0;

		/// <summary>
		/// OkButton carries DialogResult.OK, so the form would close; setting the form's result
		/// back to None keeps it open when the root or nothing is selected.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			Form parent = this.FindForm();
			if (parent == null)
			{
				return;
			}

			if (!OkButton.Enabled ||
				(treeView.SelectedNode == rootNode) ||
				(treeView.SelectedNode == null))
			{
				parent.DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// Orders nodes by Name, ignoring case; a null, non-TreeNode or unnamed node throws, so
		/// every node put in the tree needs a Name.
		/// </summary>
		private class NodeSorter : System.Collections.IComparer
		{
			public int Compare(object objA, object objB)
			{
				if (objA == null)
				{
					throw new ArgumentNullException("objA");
				}

				if (objB == null)
				{
					throw new ArgumentNullException("objB");
				}

				TreeNode a = objA as TreeNode;
				if (a == null)
				{
					throw new ArgumentOutOfRangeException("objA");
				}

				TreeNode b = objB as TreeNode;
				if (b == null)
				{
					throw new ArgumentOutOfRangeException("objB");
				}

				if (string.IsNullOrEmpty(a.Name))
				{
					throw new InvalidOperationException();
				}

				if (string.IsNullOrEmpty(b.Name))
				{
					throw new InvalidOperationException();
				}

				int result = cmp.Compare(a.Name, b.Name);

				return result;
			}
		}

		/// <summary>
		/// Must run before the control loads. Copies the object type icons, adds busy icons for
		/// domains, OUs and containers, records the unknown index, builds the root (a null domain
		/// list counts as empty) and stores the start DN for Load.
		/// </summary>
		internal void SetData(
			IAdmService admServiceArg,
			string configurationType,
			string startDn,
			ObjectTypeImageList objectTypeImageList,
			DnItemData[] managedDomainsArg)
		{
			admService = admServiceArg;

			managedDomains = (managedDomainsArg ?? new DnItemData[] { }).ToArray();

			if (objectTypeImageList != null)
			{
				objectTypeImageList.CopyTo(imageList);
			}

			imageList.AddIcon(
				configurationType, "domainDns",
				ObjectTypeImageListExtensions.waitSuffix,
				"domain.small.busy.png");
			imageList.AddIcon(
				configurationType, "organizationalUnit",
				ObjectTypeImageListExtensions.waitSuffix,
				"container.small.busy.png");
			imageList.AddIcon(
				configurationType, "container",
				ObjectTypeImageListExtensions.waitSuffix,
				"container.small.busy.png");

			unknownIndex = imageList.IndexOf("unknown");

			this.InitRootNode();

			this.selectedNodeData = Helper.CreateDnItemData(startDn);
		}

		/// <summary>
		/// Returns null when nothing, or a node without data, is selected; otherwise records parent
		/// object types through Helper and returns GetCopy of the node's data.
		/// </summary>
		internal DnItemData GetData()
		{
			TreeNode selectedNode = treeView.SelectedNode;
			if (selectedNode == null)
			{
				return null;
			}

			DnItemData nodeData = selectedNode.Tag as DnItemData;
			if (nodeData == null)
			{
				return null;
			}

			Helper.SaveParentObjectTypes(selectedNode);

			return nodeData.GetCopy();
		}
	}
}

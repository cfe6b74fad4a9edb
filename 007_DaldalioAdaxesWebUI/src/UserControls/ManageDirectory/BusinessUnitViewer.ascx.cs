/*
 * Shows a business unit's header and a grid of its members across the whole subtree, with no
 * details view. On the first request it asks AdsiHelper for a member search filter. If none comes
 * back, the grid gets a filter that matches nothing. The filter and search base are kept in
 * control state, so postbacks reuse them without rebuilding.
 */
using System;
using System.Globalization;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	/// <summary>
	/// Represents a user control for viewing properties of business unit object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class BusinessUnitViewer : DirectoryObjectViewer
	{
		protected UpdateProgress GridUpdateProgress;
		protected SimpleDirectoryObjectHeader BusinessUnitHeader;
		protected UpdatePanel GridPanel;
		protected DirectoryObjectGrid Grid;

		/// <inheritdoc />
		protected override DirectoryObjectHeaderBase Header
		{
			get { return this.BusinessUnitHeader; }
		}

		/// <inheritdoc />
		protected override DirectoryObjectDetailsView ObjectDetailsView
		{
			// The base viewer checks for null before it initializes, loads or gathers properties,
			// so returning null skips the details view.
			get { return null; }
		}

		/// <inheritdoc />
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Columns are set only on the first request; on postbacks the grid keeps the columns
			// it already has.
			if (!IsPostBack)
				this.Grid.SetVisibleColumns("Parent", "Description");
			this.Grid.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			// Without this registration SaveControlState and LoadControlState never run, and the
			// filter would be lost on postback.
			Page.RegisterRequiresControlState(this);
		}

		/// <inheritdoc />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (!IsPostBack)
			{
				bool tooManyMembers;
				this.Grid.SearchFilter = AdsiHelper.GetSearchFilterForBusinessUnitMembers(TargetObjectContext.DirectoryObject, 
					WebConfig.Current.GridSizeLimit, out tooManyMembers);
				// An empty filter means no member filter was built, so the search is rooted at the
				// unit itself and the match-all filter is negated.
				if (string.IsNullOrEmpty(this.Grid.SearchFilter))
				{
					this.Grid.SearchBaseObjectPath = TargetObjectContext.Snapshot.AdsPath;
					this.Grid.SearchFilter = FilterBuilder.CreateNegation("(objectClass=*)");
				}
				else
					this.Grid.SearchBaseObjectPath = string.Empty;

				if (tooManyMembers)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Strings.BusnessUnitTooManyMembersTemplate, WebConfig.Current.GridSizeLimit);
					OperationResult result = new OperationResult(message, OperationResultType.Error);
					result.Messages.Add(new OperationMessage(
						MessageType.Information,
						Strings.BusnessUnitTooManyMembersDetais,
						null));
					DisplayResult(result);
				}
			}
		}

		/// <inheritdoc />
		protected override void LoadControlState(object savedState)
		{
			if (savedState == null)
				return;

			// The layout matches SaveControlState: base state first, then the filter, then the
			// search base path.
			object[] states = (object[])savedState;
			base.LoadControlState(states[0]);

			this.Grid.SearchFilter = (string)states[1];
			this.Grid.SearchBaseObjectPath = (string)states[2];
		}

		/// <inheritdoc />
		protected override object SaveControlState()
		{
			object[] states = new object[3];
			states[0] = base.SaveControlState();
			states[1] = this.Grid.SearchFilter;
			states[2] = this.Grid.SearchBaseObjectPath;

			return states;
		}

		/// <inheritdoc />
		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();
			this.Grid.ForPrintView = true;
		}
	}
}

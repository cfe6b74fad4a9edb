/*
 * Base for grid columns. It holds a column's display settings, ties the column to one parent grid
 * and renders its header cell, while subclasses supply the cell content, sort and export field
 * names, required data fields and client script type. A grid attaches the column with
 * OnColumnAddToGridView and detaches it with OnColumnRemoveFromGridView; PopulateHeaderCell and
 * OnColumnRemoveFromGridView throw unless the column is attached. The IGridViewColumn members are
 * explicit and forward to the public or protected ones, so subclass overrides also answer calls
 * made through the interface. The client and control state hooks store nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.UI.Common.Controls.GridView
{
	public abstract class GridViewColumn : IGridViewColumn
	{
		public const int DefaultWidthWeight = 15;
		/// <summary>
		/// Shared empty list; because it is read-only, any column can hand it out without a copy.
		/// </summary>
		internal static readonly ReadOnlyCollection<string> EmptySortFieldNames = new ReadOnlyCollection<string>(new string[0]);


		private string dataCellCssClass;
		private string headerCellCssClass;

		private bool isSelective;

		private string name;
		private GridView parentGridView;
		/// <summary>
		/// The field defaults to true, matching the declared default value, so a new column starts
		/// visible unless Visible is set.
		/// </summary>
		private bool visible = true;
		private int widthWeight = DefaultWidthWeight;

		private string title;

		protected GridViewColumn() {
		}

		string IGridViewColumn.Name
		{
			get => Name;
		}

		bool IGridViewColumn.Visible
		{
			get => Visible;
			set => Visible = value;
		}

		bool IGridViewColumn.IsSelective
		{
			get => IsSelective;
			set => IsSelective = value;
		}

		int IGridViewColumn.WidthWeight
		{
			get => WidthWeight;
			set => WidthWeight = value;
		}

		string IGridViewColumn.Title
		{
			get => this.Title;
			set => this.Title = value;
		}

		string IGridViewColumn.ExportFieldName
		{
			get => ExportFieldName;
		}

		ReadOnlyCollection<string> IGridViewColumn.SortFieldNames
		{
			get => SortFieldNames;
		}

		protected abstract ReadOnlyCollection<string> SortFieldNames
		{
			get;
		}

		public abstract void PopulateCell(TableCell cell, GridViewRowDataItem dataItem);

		IList<string> IGridViewColumn.GetRequiredFieldNames() {
			return GetRequiredFieldNames();
		}

		protected abstract IList<string> GetRequiredFieldNames();

		protected abstract string ExportFieldName
		{
			get;
		}

		[DefaultValue("")]
		public string DataCellCssClass
		{
			get => dataCellCssClass;
			set => dataCellCssClass = value;
		}

		[DefaultValue("")]
		public string HeaderCellCssClass
		{
			get => headerCellCssClass;
			set => headerCellCssClass = value;
		}

		public string Name
		{
			get => name;

			// Name can be assigned once: any set after a non-null value throws, while setting null
			// leaves the name unset and settable again. The name is matched against
			// SortingOptions.ColumnName, written into the header link's rel attribute, and sent as
			// the script 'name' parameter.
			set {
				if (name != null)
				{
					throw new InvalidOperationException(global::Resources.Strings.ErrorPropertySetOnce);
				}
				name = value;
			}
		}

		[DefaultValue(false)]
		public bool IsSelective
		{
			get => isSelective;

			set => isSelective = value;
		}

		[DefaultValue(true)]
		public bool Visible
		{
			get => visible;

			// Only a real change does anything. On an attached column the change sets the grid's
			// WereParametersChanged; a detached column just stores the value.
			set {
				if (Visible != value)
				{
					visible = value;
					if (ParentGridView != null)
					{
						ParentGridView.WereParametersChanged = true;
					}
				}
			}
		}

		[Localizable(true)]
		[DefaultValue(null)]
		public virtual string Title
		{
			get => title;
			set => title = value;
		}

		[DefaultValue(DefaultWidthWeight)]
		public int WidthWeight
		{
			get => widthWeight;

			set => widthWeight = value;
		}

		protected virtual bool Sortable
		{
			get => false;
		}

		protected GridView ParentGridView
		{
			get => parentGridView;
		}

		/// <summary>
		/// A column whose ScriptTypeName is null, like RequestApproversColumn, gets no client
		/// descriptor. Otherwise the descriptor carries the type name plus the parameters from
		/// AddScriptDescriptorParameters.
		/// </summary>
		public ScriptClassDescriptor BuildScriptDescriptor() {
			if (ScriptTypeName == null)
			{
				return null;
			}

			ScriptClassDescriptor descriptor = new ScriptClassDescriptor(ScriptTypeName);
			AddScriptDescriptorParameters(descriptor);

			return descriptor;
		}

		protected abstract string ScriptTypeName
		{
			get;
		}

		public virtual void PrepareDataBinding() {
		}

		public virtual void PopulateHeaderCell(TableHeaderCell cell) {
			if (cell == null) { throw new ArgumentNullException("cell"); }
			EnsureColumnIsUsedByGridView();

			if (ParentGridView.AllowSorting && Sortable)
			{
				// Trace: if the grid is sorted by this column ascending, the header shows the
				// ascending image and its link asks for descending. If it is sorted by this column
				// descending, the header shows the descending image and the link asks for
				// ascending. If it is sorted by another column or not at all, there is no image
				// and the link asks for ascending.
				SortDirection direction = SortDirection.Ascending;
				string imageUrl = null;

				// Desired result:
				//  On first click on any column on grid view the grid must be sorted by
				//  this column in ascending order. On second click on the same column
				//  the grid must be sorted by the same column in descending order.

				// Initial sort order
				if ((ParentGridView.SortingOptions != null)
					&& (ParentGridView.SortingOptions.ColumnName == Name))
				{
					if (ParentGridView.SortingOptions.Direction == SortDirection.Ascending)
					{
						imageUrl = ParentGridView.SortAscImageUrl;
						direction = SortDirection.Descending;
					}
					else
					{
						imageUrl = ParentGridView.SortDescImageUrl;
					}
				}

				System.Web.UI.WebControls.HyperLink link = new System.Web.UI.WebControls.HyperLink();
				link.NavigateUrl = "javascript:{}";
				link.Text = Title;

				cell.Controls.Add(link);

				// The requested sort travels in the rel attribute as a serialized
				// GridViewSortOptions, since the link itself does not navigate.
				link.Attributes["rel"] = new GridViewSortOptions(Name, direction).ToString();

				if (!string.IsNullOrEmpty(imageUrl))
				{
					System.Web.UI.WebControls.Image sortImage = new System.Web.UI.WebControls.Image();
					sortImage.ImageUrl = imageUrl;

					cell.Controls.Add(sortImage);
				}
			}
			else
			{
				cell.Text = Title;
			}

			cell.ToolTip = Title;
		}

		public virtual void OnColumnAddToGridView(GridView gridView) {
			if (gridView == null) { throw new ArgumentNullException("gridView"); }

			// A column belongs to at most one grid, so adding it to a second grid without removing
			// it first throws.
			if (parentGridView != null)
			{
				throw new InvalidOperationException(global::Resources.CommonStrings.ErrorColumnAlreadyUsed);
			}
			parentGridView = gridView;
		}

		public virtual void OnColumnRemoveFromGridView() {
			EnsureColumnIsUsedByGridView();
			parentGridView = null;
		}

		public virtual void LoadClientState(object clientState) {
		}

		public virtual object SaveClientState() {
			return null;
		}

		public virtual void LoadControlState(object controlState) {
		}

		public virtual object SaveControlState() {
			return null;
		}

		public virtual void UpdateVisibility() {
		}

		/// <summary>
		/// Overrides should call this base method so the 'name' parameter stays in the descriptor.
		/// </summary>
		protected virtual void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor) {
			if (descriptor == null) { throw new ArgumentNullException("descriptor"); }

			descriptor.InitParams.Add("name", Name);
		}

		/// <summary>
		/// Guards members that read ParentGridView, which is null until OnColumnAddToGridView runs
		/// and again after OnColumnRemoveFromGridView.
		/// </summary>
		protected void EnsureColumnIsUsedByGridView() {
			if (parentGridView == null)
			{
				throw new InvalidOperationException(global::Resources.CommonStrings.ErrorColumnNotUsed);
			}
		}
	}
}

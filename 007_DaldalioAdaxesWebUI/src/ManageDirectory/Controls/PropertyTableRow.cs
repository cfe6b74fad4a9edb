/*
 * Abstract two-cell table row for a property table: a name cell holding a styled label, and a
 * values cell that each subclass fills. Child controls are created lazily, and every accessor for
 * a cell or the label calls EnsureChildControls first. Reading or setting PropertyDisplayName or a
 * cell class therefore builds the cells on demand. At render time the row appends its own CSS
 * class to whatever class has been set.
 */
using System;
using System.Web;
using System.Security.Permissions;
using System.Web.UI;
using System.Text;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a row within a PropertyTable control.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal), 
	 AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class PropertyTableRow : TableRow, INamingContainer
	{
		/// <summary>
		/// Created on first use from ViewState by the ViewStateAccessor getter and then reused.
		/// </summary>
		private ViewStateAccessor viewStateAccessor;

		private TableCell propertyNameCell;
		private TableCell propertyValuesCell;
		private Label propertyNameLabel;

		#region Control settings

		private const string cssClass = "propRow";
		private const string nameCellCssClass = "propRow-name";
		private const string valueCellCssClass = "propRow-values";
		private const string propertyNameLabelCssClass = "propRow-nameSpan";

		#endregion Control settings

		#region PropertyTableRow members

		#region Protected members

		protected abstract void PopulatePropertyValuesCell();

		#endregion Protected members

		#region IDataBindable members

		/// <summary>
		/// Raises DataBinding first, then makes sure the cells and label exist before binding them.
		/// Binding expressions in child controls therefore run even if the row has not yet created
		/// its children.
		/// </summary>
		public override void DataBind()
		{
			OnDataBinding(EventArgs.Empty);
			EnsureChildControls();
			DataBindChildren();
		}

		#endregion //IDataBindable members

		#region Control members

		/// <summary>
		/// Clearing first keeps a second creation pass from leaving duplicate cells. The name cell
		/// is added before the values cell, so that is their order in the row.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.Cells.Clear();

			propertyNameCell = new TableCell();
			Cells.Add(propertyNameCell);
			propertyNameCell.CssClass = nameCellCssClass;
			PopulatePropertyNameCell();

			propertyValuesCell = new TableCell();
			Cells.Add(propertyValuesCell);
			propertyValuesCell.CssClass = valueCellCssClass;
			PopulatePropertyValuesCell();
		}

		/// <summary>
		/// The existing CssClass is kept and propRow is added through BuildCssClass. The result is
		/// written back to CssClass before the base renders it.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			StringBuilder cssClassBuilder = new StringBuilder();

			cssClassBuilder.Append(this.CssClass);
			BuildCssClass(cssClassBuilder);
			this.CssClass = cssClassBuilder.ToString();

			base.Render(writer);
		}

		#endregion Control members

		#region Public members

		public string PropertyDisplayName
		{
			get { return PropertyNameLabel.Text; }
			set { PropertyNameLabel.Text = value; }
		}

		/// <summary>
		/// Setting it replaces the propRow-name class assigned in CreateChildControls.
		/// </summary>
		public string PropertyNameCellCssClass
		{
			get { return PropertyNameCell.CssClass; }
			set { PropertyNameCell.CssClass = value; }
		}

		public string PropertyValuesCellCssClass
		{
			get { return PropertyValuesCell.CssClass; }
			set { PropertyValuesCell.CssClass = value; }
		}

		#endregion //Public members

		#region Protected members

		protected TableCell PropertyNameCell
		{
			get
			{
				EnsureChildControls();
				return propertyNameCell;
			}
		}

		protected Label PropertyNameLabel
		{
			get
			{
				EnsureChildControls();
				return propertyNameLabel;
			}
		}

		protected TableCell PropertyValuesCell
		{
			get
			{
				EnsureChildControls();
				return propertyValuesCell;
			}
		}

		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(this.ViewState);
				}

				return viewStateAccessor;
			}
		}

		protected virtual void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		/// <summary>
		/// Runs from CreateChildControls after propertyNameCell is set. An override that skips
		/// creating the label leaves PropertyNameLabel null, and PropertyDisplayName then throws
		/// NullReferenceException.
		/// </summary>
		protected virtual void PopulatePropertyNameCell()
		{
			propertyNameLabel = new Label();
			PropertyNameCell.Controls.Add(propertyNameLabel);
			propertyNameLabel.CssClass = propertyNameLabelCssClass;
		}
		#endregion //Protected members

		#endregion //PropertyTableRow members
	}
}

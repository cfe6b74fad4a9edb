using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// A table row to be used for viewing a property of a directory object.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	public abstract class PropertyTableRow : TableRow, INamingContainer
	{
		#region Fields

		/// <summary>
		/// Created lazily on first use, wrapping this row's ViewState.
		/// </summary>
		private ViewStateAccessor viewStateAccessor = null;

		// Child controls.
		private TableCell propertyNameCell;
		private TableCell propertyValuesCell;
		private Label propertyNameLabel;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the display name of the property.
		/// </summary>
		/// <value>The display name of the property.</value>
		public string PropertyDisplayName
		{
			get
			{
				return PropertyNameLabel.Text;
			}
			set
			{
				PropertyNameLabel.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the
		/// <see cref="WebControl.CssClass"/> property for
		/// the <see cref="PropertyNameCell"/> object.
		/// </summary>
		public string PropertyNameCellCssClass
		{
			get
			{
				return PropertyNameCell.CssClass;
			}
			set
			{
				PropertyNameCell.CssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the
		/// <see cref="WebControl.Width"/> property for
		/// the <see cref="PropertyNameCell"/> object.
		/// </summary>
		public Unit PropertyNameCellWidth
		{
			get
			{
				return PropertyNameCell.Width;
			}
			set
			{
				PropertyNameCell.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the
		/// <see cref="WebControl.CssClass"/> property for
		/// the <see cref="PropertyValuesCell"/> object.
		/// </summary>
		public string PropertyValuesCellCssClass
		{
			get
			{
				return PropertyValuesCell.CssClass;
			}
			set
			{
				PropertyValuesCell.CssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the
		/// <see cref="WebControl.Width"/> property for
		/// the <see cref="PropertyValuesCell"/> object.
		/// </summary>
		public Unit PropertyValuesCellWidth
		{
			get
			{
				return PropertyValuesCell.Width;
			}
			set
			{
				PropertyValuesCell.Width = value;
			}
		}

		/// <summary>
		/// Gets a <see cref="TableCell"/> object in which the name of the property
		/// to be viewed is displayed (the object may not exist until
		/// the <see cref="DirectoryObjectDetailsView"/> control has
		/// finished initializing).
		/// </summary>
		protected TableCell PropertyNameCell
		{
			get
			{
				// Children are built on demand, so these accessors are safe to call before
				// CreateChildControls has run normally.
				EnsureChildControls();
				return propertyNameCell;
			}
		}

		/// <summary>
		/// Gets the <see cref="Label"/> object in which the name of the property
		/// to be viewed is displayed (the object may not exist until
		/// the <see cref="DirectoryObjectDetailsView"/> control has
		/// finished initializing).
		/// </summary>
		protected Label PropertyNameLabel
		{
			get
			{
				EnsureChildControls();
				return propertyNameLabel;
			}
		}

		/// <summary>
		/// Gets a <see cref="TableCell"/> object in which the property value
		///  is displayed (the object may not exist until
		/// the <see cref="DirectoryObjectDetailsView"/> control has
		/// finished initializing).
		/// </summary>
		protected TableCell PropertyValuesCell
		{
			get
			{
				EnsureChildControls();
				return propertyValuesCell;
			}
		}

		/// <summary>
		/// Gets a <see cref="ViewStateAccessor"/> object for accessing
		/// the view state data.
		/// </summary>
		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				if (viewStateAccessor == null)
				{
					// One wrapper is kept per row, so every caller shares the same ViewState view.
					viewStateAccessor = new ViewStateAccessor(ViewState);
				}
				return viewStateAccessor;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Binds a data source to the <see cref="TableRow"/> control and all its child controls.
		/// </summary>
		public override void DataBind()
		{
			// Raise the DataBinding event. Will cause execution of event handlers
			// attached to this control.
			OnDataBinding(System.EventArgs.Empty);

			EnsureChildControls();
			DataBindChildren();
		}

		/// <summary>
		/// Creates the cells of the row.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clears the cells first so that building again does not add a second pair of cells.
			Cells.Clear();

			// Create a cell to show the property name
			propertyNameCell = new TableCell();
			Cells.Add(propertyNameCell);
			// Each cell is added to the row before it is populated, so overrides that reach it
			// through PropertyNameCell or PropertyValuesCell find it in place.
			PopulatePropertyNameCell();
			
			// Create a cell to show the property value
			propertyValuesCell = new TableCell();
			Cells.Add(propertyValuesCell);
			PopulatePropertyValuesCell();
		}

		/// <summary>
		/// Populates the property name cell with controls.
		/// </summary>
		protected virtual void PopulatePropertyNameCell()
		{
			// Overrides that call the base method first get this label already in the name cell
			// and can then set PropertyDisplayName.
			propertyNameLabel = new Label();
			PropertyNameCell.Controls.Add(propertyNameLabel);
		}

		/// <summary>
		/// Populates the property values cell with controls.
		/// </summary>
		protected abstract void PopulatePropertyValuesCell();

		#endregion
	}
}

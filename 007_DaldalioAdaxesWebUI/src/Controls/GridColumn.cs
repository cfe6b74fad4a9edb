/*
 * Defines a grid column for directory objects whose settings all live in the field's own view
 * state, reached through a ViewStateAccessor created on first use. Each setter writes and calls
 * OnFieldChanged only when the new value differs from what the getter returns, so assigning a
 * default that was never stored changes nothing. The header text falls back to Title, and Title
 * falls back to the schema display name of PropertyName. For data cells, InitializeCell hooks
 * DataBinding, and the handler adds a viewer control that the page's value processor builds for
 * PropertyName.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	public class GridColumn : DataControlField, IGridColumn
	{
		#region Public methods

		/// <summary>
		/// Returns a one-element array holding PropertyName, which is an empty string while no
		/// property has been set.
		/// </summary>
		public string[] GetRequiredProperties()
		{
			return new string[] { PropertyName };
		}

		#endregion

		#region Private variables

		private ViewStateAccessor viewStateAccessor;
		
		#endregion

		#region Public properties

		/// <summary>
		/// Builds a new dictionary on every read; it carries only the column name under the key
		/// "name".
		/// </summary>
		public IDictionary<string, object> ClientParameters
		{
			get
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				result.Add("name", Name);
				return result;
			}
		}

		public bool IsSelective
		{
			get
			{
				return ViewStateAccessor.GetValue<bool>("IsSelective", false);
			}
			set
			{
				if (IsSelective != value)
				{
					ViewStateAccessor.SetValue<bool>("IsSelective", value);
					OnFieldChanged();
				}
			}
		}

		public string Name
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("Name", String.Empty);
			}
			set
			{
				if (Name != value)
				{
					ViewStateAccessor.SetValue<string>("Name", value);
					OnFieldChanged();
				}
			}
		}

		public string Title
		{
			get
			{
				string title = ViewStateAccessor.GetValue<string>("Title", String.Empty);
				if (string.IsNullOrEmpty(title))
				{
					// With no stored title, for example when PropertyName is set and Title never
					// is, the schema display name of that property is used.
					title = AdsiSchemaHelper.GetPropertyDisplayName(PropertyName, null);
                }
				return title;
			}
			set
			{
				if (Title != value)
				{
					ViewStateAccessor.SetValue<string>("Title", value);
					OnFieldChanged();
				}
			}
		}
		
		public int WidthWeight
		{
			get
			{
				return ViewStateAccessor.GetValue<int>("WidthWeight", 10);
			}
			set
			{
				if (WidthWeight != value)
				{
					ViewStateAccessor.SetValue<int>("WidthWeight", value);
					OnFieldChanged();
				}
			}
		}

		public override string HeaderText
		{
			get
			{
				// An explicit HeaderText wins; otherwise Title, with its own fallback, supplies
				// the header.
				string title = base.HeaderText;
				if (String.IsNullOrEmpty(title))
					title = Title;
				return title;
			}
			set
			{
				base.HeaderText = value;
			}
		}

		public string PropertyName
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("PropertyName", String.Empty);
			}
			set
			{
				// Null or empty names are rejected, which is why CopyProperties skips this
				// assignment when the source column has none.
				ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
				if (PropertyName != value)
				{
					ViewStateAccessor.SetValue<string>("PropertyName", value);
					OnFieldChanged();
				}
			}
		}

		#endregion
		#region Protected variables

		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				// The accessor wraps this field's own ViewState, so every property reads and
				// writes the same store.
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(this.ViewState);
				}
				return viewStateAccessor;
			}
		}

		#endregion

		#region Protected methods

		protected override DataControlField CreateField()
		{
			return new GridColumn();
		}

		/// <summary>
		/// Copies the ViewState-backed settings; an unset PropertyName is left unset.
		/// </summary>
		protected override void CopyProperties(DataControlField newField)
		{
			GridColumn field = newField as GridColumn;
			if (field != null)
			{
				if (!String.IsNullOrEmpty(PropertyName))
					field.PropertyName = PropertyName;
				field.Name = Name;
				// Copies the raw stored title through the accessor; going through the Title
				// property would store the schema fallback as an explicit title in the copy.
				field.ViewStateAccessor.SetValue<string>("Title", ViewStateAccessor.GetValue<string>("Title", String.Empty));
				field.WidthWeight = WidthWeight;
				field.IsSelective = IsSelective;
			}
			base.CopyProperties(newField);
		}
		public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			base.InitializeCell(cell, cellType, rowState, rowIndex);

			// Only data cells get the handler; header and footer cells keep what the base class
			// renders.
			if (cellType == DataControlCellType.DataCell)
			{
				cell.DataBinding += Cell_DataBinding;
			}
		}
		
		#endregion

		#region Private methods

		private void Cell_DataBinding(object sender, EventArgs e)
		{
			DataControlFieldCell cell = (DataControlFieldCell)sender;
			// The naming container is the row whose data item is being bound; a missing container,
			// an item that is not a DirectoryObjectInfo, an empty PropertyName or a null value
			// each leave the cell empty.
			Control container = cell.NamingContainer;
			if (container == null)
			{
				return;
			}

			DirectoryObjectInfo item = DataBinder.GetDataItem(container) as DirectoryObjectInfo;
			if (item == null)
			{
				return;
			}

			if (String.IsNullOrEmpty(PropertyName))
			{
				return;
			}

			object value = item.GetSingleValueProperty(PropertyName);
			if (value == null)
			{
				return;
			}
			
			// create a viewer

			ValueViewContext viewContext = new ValueViewContext(item);

			// The factory for this page supplies the processor for the property, and its viewer
			// adapter turns the single value into the control added to the cell.
			Daldalio.Adaxes.Web.UI.ValueProcessors.ValueProcessor processor = ValueProcessorFactory.GetCurrent(cell.Page, true).GetValueProcessor(PropertyName);
			WebControl viewer = processor.ViewerAdapter.CreateViewer(viewContext, value);
			cell.Controls.Add(viewer);
		}

		#endregion
	}
}
